/*
 * Decides, for each opening, what share of its area a measurement rule deducts, and totals what
 * remains undeducted. BuildDeductions walks the openings once, asks FactorFor for the portion of
 * each valid one and files it as full, partial or none by that portion, while invalid openings
 * skip FactorFor. FactorFor tests in a fixed order: edge rule, small-area threshold, partial band,
 * else full deduction.
 */
namespace Estimating
{
    using System;
    using System.Collections.Generic;

    public static class DeductionCalculator
    {
        /// <summary>
        /// Sorts each opening into one of four outcomes: invalid, full, none or partial. It
        /// also sums the area that remains added for each item id.
        /// </summary>
        public static DeductionResult BuildDeductions(IEnumerable<Opening> acikliklar, MeasurementRule kural)
        {
            if (kural == null)
            {
                throw new ArgumentNullException("p");
            }

            var sonuc = new DeductionResult();
            sonuc.Rule = kural;
            if (acikliklar == null)
            {
                // A null list still yields a result that carries the rule, with all counts at 0.
                return sonuc;
            }

            foreach (var kayit in acikliklar)
            {
                if (kayit == null)
                {
                    continue;
                }

                var eleman = new DeductionItem();
                eleman.Id = kayit.Id;
                eleman.Area = kayit.Area;
                eleman.MeasuredArea = kayit.MeasuredArea;
                eleman.IsEdge = kayit.IsAtEdge;

                // Invalid openings are counted only in InvalidCount. Portion 1 and Excess 0 mean they add
                // nothing.
                if (!kayit.IsValid)
                {
                    eleman.IsInvalid = true;
                    eleman.Portion = 1;
                    eleman.Excess = 0;
                    sonuc.InvalidCount++;
                    sonuc.Items.Add(eleman);
                    continue;
                }

                // The portion is chosen from Area, while the added amount below uses MeasuredArea.
                eleman.Portion = FactorFor(kayit.Area, kayit.IsAtEdge, kural);
                // The area left undeducted is MeasuredArea times (1 - Portion). For example, 2,0 with
                // portion 0,5 gives 1,0, and a portion of 0 adds the full 2,0.
                eleman.Excess = kayit.MeasuredArea * (1 - eleman.Portion);
                if (eleman.Portion <= 0)
                {
                    sonuc.FullCount++;
                    sonuc.FullArea += kayit.MeasuredArea;
                }
                else if (eleman.Portion >= 1)
                {
                    sonuc.NoneCount++;
                }
                else
                {
                    sonuc.PartialCount++;
                    sonuc.PartialArea += eleman.Excess;
                }

                if (eleman.Excess > 0)
                {
                    sonuc.TotalAddedArea += eleman.Excess;
                    double birikim;
                    // TryGetValue leaves birikim at 0 for a new id, so openings sharing an id add
                    // into one entry.
                    sonuc.AreaByItem.TryGetValue(kayit.Id, out birikim);
                    sonuc.AreaByItem[kayit.Id] = birikim + eleman.Excess;
                }

                sonuc.Items.Add(eleman);
            }

            return sonuc;
        }

        public static double FactorFor(double alan, bool kenarda, MeasurementRule kural)
        {
            if (kural == null)
            {
                // No rule means full deduction, so nothing is added.
                return 1;
            }
            // Runs first, so an edge opening under such a rule is fully deducted even when it is
            // below the threshold.
            if (kenarda && kural.DropsAtEdges)
            {
                return 1;
            }
            // A threshold of 0 or less disables this test. Example: threshold 0,5 and area 0,5
            // give 0, so the whole opening stays added.
            if (kural.AreaThresholdM2 > 0 && alan <= kural.AreaThresholdM2)
            {
                return 0;
            }
            // Needs a ratio above 0 and ordered bounds; areas already caught by the threshold
            // never reach it. Example: band 1,0 to 3,0 with ratio 0,5 and area 2,0 gives 0,5.
            if (kural.PartialRatio > 0 && kural.PartialUpperM2 > kural.PartialLowerM2 && alan >= kural.PartialLowerM2 && alan <= kural.PartialUpperM2)
            {
                return kural.PartialRatio;
            }
            return 1;
        }
    }
}
