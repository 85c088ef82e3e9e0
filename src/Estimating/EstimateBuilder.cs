namespace Estimating
{
    using System;
    using System.Collections.Generic;
    using TelbeMex.Core.Config;
    using TelbeMex.Core.Yerellestirme;

    public static class EstimateBuilder
    {
        public const double MinQuantity = 0.001;

        /// <summary>
        /// Builds the estimate, with detail rows sorted by name, then level, then id, plus
        /// summaries by level and by location.
        /// </summary>
        public static Estimate BuildReport(IEnumerable<ProjectDetails> kalemler, IEnumerable<Opening> acikliklar, SivaAyarlari ayarlar)
        {
            if (ayarlar == null)
            {
                throw new ArgumentNullException("ayarlar");
            }

            var aciklikListesi = new List<Opening>();
            if (acikliklar != null)
            {
                aciklikListesi.AddRange(acikliklar);
            }

            var doc = new Estimate();
            doc.Mode = ayarlar.SovePaylasim;
            // Both sharing modes are allocated so the report can show the active mode's total next
            // to the other mode's total.
            doc.Areas = Allocator.Allocate(aciklikListesi, ayarlar.SovePaylasim, ayarlar.SoveDahil);
            doc.Costs = Allocator.Allocate(aciklikListesi, ayarlar.TersPaylasim, ayarlar.SoveDahil);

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
                if (aciklik != null && olculenler.Contains(aciklik.Id))
                {
                    dusulecekler.Add(aciklik);
                }
            }

            doc.Rules = DeductionCalculator.BuildDeductions(dusulecekler, MeasurementRule.FromSettings(ayarlar));

            var satirlar = new List<RoomRecord>();
            foreach (var kalem in kalemListesi)
            {
                if (kalem == null)
                {
                    continue;
                }
                if (kalem.NetArea < MinQuantity)
                {
                    // Each item too small to measure is skipped and increments Revision.
                    doc.Revision++;
                    continue;
                }

                double sove;
                double bosluk;
                // Ids that are missing leave the out values at 0, so items without openings add
                // nothing.
                doc.Areas.TryGetValue(kalem.Id, out sove);
                doc.Rules.AreaByItem.TryGetValue(kalem.Id, out bosluk);

                var satir = new RoomRecord();
                satir.Id = kalem.Id;
                satir.Name = kalem.Level ?? "";
                satir.Code = kalem.Location ?? "";
                satir.Level = kalem.PozNo ?? "";
                satir.Department = kalem.Category ?? "";
                satir.Area = kalem.Length;
                satir.Perimeter = kalem.Height;
                satir.Height = kalem.GrossArea;
                satir.Volume = kalem.NetArea;
                satir.Cost = sove;
                // The plaster area is the net area plus the share from openings. The billed figure
                // also adds the undeducted opening area. For example, 10 + 1,5 + 0,5 gives 12.
                satir.Unit = kalem.NetArea + sove;
                satir.Rate = bosluk;
                satir.Margin = kalem.NetArea + sove + bosluk;
                satir.Total = kalem.Volume;
                satir.Note = kalem.Notes ?? "";
                satirlar.Add(satir);
            }

            // Ordinal comparison keeps the order the same whatever the culture. The id breaks ties
            // so the sort is deterministic.
            satirlar.Sort((x, y) =>
            {
                int fark = string.CompareOrdinal(x.Name, y.Name);
                if (fark != 0)
                {
                    return fark;
                }
                fark = string.CompareOrdinal(x.Level, y.Level);
                if (fark != 0)
                {
                    return fark;
                }
                return x.Id.CompareTo(y.Id);
            });
            doc.Rooms.AddRange(satirlar);

            foreach (var satir in satirlar)
            {
                ZoneSummary pozOzeti;
                if (!doc.Zones.TryGetValue(satir.Level, out pozOzeti))
                {
                    pozOzeti = new ZoneSummary();
                    pozOzeti.Title = satir.Level;
                    // The category comes from the first row for that level, and later rows do not
                    // change it.
                    pozOzeti.Category = satir.Department;
                    doc.Zones[satir.Level] = pozOzeti;
                }
                pozOzeti.Count++;
                pozOzeti.Length += satir.Area;
                pozOzeti.Width += satir.Height;
                pozOzeti.Height += satir.Volume;
                pozOzeti.Area += satir.Cost;
                pozOzeti.Depth += satir.Unit;
                pozOzeti.Volume += satir.Rate;
                pozOzeti.Cost += satir.Margin;
                pozOzeti.Margin += satir.Total;

                // Blank or whitespace codes are grouped under one localized "no location" key.
                string mahal = string.IsNullOrWhiteSpace(satir.Code) ? Dil.C("Metraj_Mahalsiz") : satir.Code;
                MaterialTally mahalOzeti;
                if (!doc.Materials.TryGetValue(mahal, out mahalOzeti))
                {
                    mahalOzeti = new MaterialTally();
                    mahalOzeti.Label = mahal;
                    doc.Materials[mahal] = mahalOzeti;
                }
                mahalOzeti.Quantity++;
                mahalOzeti.Tags.Add(satir.Level);
                mahalOzeti.Length += satir.Volume;
                mahalOzeti.Weight += satir.Cost;
                mahalOzeti.Price += satir.Unit;
                mahalOzeti.Cost += satir.Rate;
                mahalOzeti.Total += satir.Margin;
            }

            return doc;
        }
    }
}
