/*
 * Turns project items and their openings into an Estimate. Sove areas for the chosen and the
 * reverse sharing mode come from Allocator, and openings of measured items go through
 * DeductionCalculator under the rule built from the settings. Each item at or above MinQuantity
 * becomes a row whose plaster and billed areas add its net area, sove and undeducted opening area.
 * The sorted rows are then folded into one summary per poz and one per location, which
 * CsvReportWriter prints after the detail table.
 */
namespace Estimating
{
    using System;
    using System.Collections.Generic;
    using TelbeMex.Core.Config;
    using TelbeMex.Core.Yerellestirme;

    public static class EstimateBuilder
    {
        /// <summary>
        /// The tests use &gt;= to keep and &lt; to skip, so an item with NetArea exactly 0,001
        /// becomes a row.
        /// </summary>
        public const double MinQuantity = 0.001;

        /// <summary>
        /// Builds the estimate, with detail rows sorted by level, then poz, then id, plus
        /// summaries by poz and by location.
        /// </summary>
        public static Estimate BuildReport(IEnumerable<ProjectDetails> kalemler, IEnumerable<Opening> acikliklar, SivaAyarlari ayarlar)
        {
            if (ayarlar == null)
            {
                throw new ArgumentNullException("ayarlar");
            }

            // Copied once because the openings are read three times: by both Allocate calls and by
            // the filter below.
            var aciklikListesi = new List<Opening>();
            if (acikliklar != null)
            {
                aciklikListesi.AddRange(acikliklar);
            }

            var tahmin = new Estimate();
            tahmin.Mode = ayarlar.SovePaylasim;
            tahmin.SoveAreas = Allocator.Allocate(aciklikListesi, ayarlar.SovePaylasim, ayarlar.SoveDahil);
            // The reverse mode result feeds no row; it is kept for the comparison total in the CSV
            // basis block.
            tahmin.OtherModeSoveAreas = Allocator.Allocate(aciklikListesi, ayarlar.TersPaylasim, ayarlar.SoveDahil);

            var kalemListesi = new List<ProjectDetails>();
            if (kalemler != null)
            {
                foreach (var kalem in kalemler)
                {
                    if (kalem != null)
                    {
                        kalemListesi.Add(kalem);
                    }
                }
            }

            // Openings are deducted only for items that will appear as rows, meaning those whose
            // NetArea reaches MinQuantity.
            var olculenler = new HashSet<long>();
            foreach (var kalem in kalemListesi)
            {
                if (kalem.NetArea >= MinQuantity)
                {
                    olculenler.Add(kalem.Id);
                }
            }

            var dusulecekler = new List<Opening>();
            foreach (var aciklik in aciklikListesi)
            {
                // Openings are matched to items by Id, and openings of skipped items get no
                // deduction outcome at all.
                if (aciklik != null && olculenler.Contains(aciklik.Id))
                {
                    dusulecekler.Add(aciklik);
                }
            }

            // Only the filtered openings are passed, so the DeductionResult counts cover measured
            // items alone.
            tahmin.Deductions = DeductionCalculator.BuildDeductions(dusulecekler, MeasurementRule.FromSettings(ayarlar));

            var satirlar = new List<RoomRecord>();
            foreach (var kalem in kalemListesi)
            {
                if (kalem == null)
                {
                    continue;
                }
                if (kalem.NetArea < MinQuantity)
                {
                    // Each item too small to measure is skipped and increments SkippedCount.
                    tahmin.SkippedCount++;
                    continue;
                }

                double sove;
                double bosluk;
                // An item with no entry in either dictionary gets 0 from TryGetValue, so it
                // carries no sove or added area.
                tahmin.SoveAreas.TryGetValue(kalem.Id, out sove);
                tahmin.Deductions.AreaByItem.TryGetValue(kalem.Id, out bosluk);

                var satir = new RoomRecord();
                satir.Id = kalem.Id;
                satir.Level = kalem.Level ?? "";
                satir.Location = kalem.Location ?? "";
                satir.PozNo = kalem.PozNo ?? "";
                satir.Category = kalem.Category ?? "";
                satir.Length = kalem.Length;
                satir.Height = kalem.Height;
                satir.GrossArea = kalem.GrossArea;
                satir.NetArea = kalem.NetArea;
                satir.SoveArea = sove;
                // Example: net 10,0, sove 0,8 and added opening 1,5 give plaster 10,8 and billed
                // 12,3.
                satir.PlasterArea = kalem.NetArea + sove;
                satir.AddedOpeningArea = bosluk;
                satir.BilledArea = kalem.NetArea + sove + bosluk;
                satir.Volume = kalem.Volume;
                satir.Note = kalem.Notes ?? "";
                satirlar.Add(satir);
            }

            // Ordinal comparison keeps the order the same in every culture; with equal level and
            // poz, the Id decides.
            satirlar.Sort((x, y) =>
            {
                int fark = string.CompareOrdinal(x.Level, y.Level);
                if (fark != 0)
                {
                    return fark;
                }
                fark = string.CompareOrdinal(x.PozNo, y.PozNo);
                if (fark != 0)
                {
                    return fark;
                }
                return x.Id.CompareTo(y.Id);
            });
            tahmin.Rooms.AddRange(satirlar);

            foreach (var satir in satirlar)
            {
                ZoneSummary pozOzeti;
                // PozNo was replaced by an empty string when null, so the key is never null and
                // items without poz share one summary.
                if (!tahmin.Zones.TryGetValue(satir.PozNo, out pozOzeti))
                {
                    pozOzeti = new ZoneSummary();
                    pozOzeti.Title = satir.PozNo;
                    // The category comes from the first row for that poz, and later rows do not
                    // change it.
                    pozOzeti.Category = satir.Category;
                    tahmin.Zones[satir.PozNo] = pozOzeti;
                }
                pozOzeti.Count++;
                pozOzeti.Length += satir.Length;
                pozOzeti.GrossArea += satir.GrossArea;
                pozOzeti.NetArea += satir.NetArea;
                pozOzeti.SoveArea += satir.SoveArea;
                pozOzeti.PlasterArea += satir.PlasterArea;
                pozOzeti.AddedOpeningArea += satir.AddedOpeningArea;
                pozOzeti.BilledArea += satir.BilledArea;
                pozOzeti.Volume += satir.Volume;

                // Blank or whitespace locations are grouped under one localized "no location" key.
                string mahal = string.IsNullOrWhiteSpace(satir.Location) ? Dil.C("Metraj_Mahalsiz") : satir.Location;
                MaterialTally mahalOzeti;
                // Location is not trimmed, so values differing only in surrounding spaces form
                // separate summaries.
                if (!tahmin.Materials.TryGetValue(mahal, out mahalOzeti))
                {
                    mahalOzeti = new MaterialTally();
                    mahalOzeti.Label = mahal;
                    tahmin.Materials[mahal] = mahalOzeti;
                }
                mahalOzeti.Quantity++;
                mahalOzeti.Tags.Add(satir.PozNo);
                mahalOzeti.NetArea += satir.NetArea;
                mahalOzeti.SoveArea += satir.SoveArea;
                mahalOzeti.PlasterArea += satir.PlasterArea;
                mahalOzeti.AddedOpeningArea += satir.AddedOpeningArea;
                mahalOzeti.BilledArea += satir.BilledArea;
            }

            return tahmin;
        }
    }
}
