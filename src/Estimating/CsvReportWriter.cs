namespace Estimating
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using TelbeMex.Core.Config;
    using TelbeMex.Core.Yerellestirme;

    /// <summary>
    /// Writes the estimate as a semicolon-separated report: detail rows, a per-level summary, a
    /// per-location summary, the measurement basis and, for non-Turkiye rules, a rule section.
    /// </summary>
    public static class CsvReportWriter
    {
        public static string ExportCsv(Estimate doc, SivaAyarlari ayarlar)
        {
            var sb = new StringBuilder();
            // Extra opening and billed-area columns appear only when a rule other than Turkiye is
            // set. Every header list and every row list below must test this same flag, or columns
            // shift.
            bool boslukVar = doc.Deductions != null && doc.Deductions.Rule.Rule != OlcumKurali.Turkiye;

            var satirBasliklari = new List<string> { Dil.C("Csv_Kat"), Dil.C("Csv_Mahal"), Dil.C("Csv_TipPoz"), Dil.C("Csv_Kategori"), Dil.C("Csv_Uzunluk"), Dil.C("Csv_Yukseklik"), Dil.C("Csv_Brut"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_SivaAlani") };
            if (boslukVar)
            {
                satirBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                satirBasliklari.Add(Dil.C("Csv_FaturaAlani"));
            }
            satirBasliklari.Add(Dil.C("Csv_Hacim"));
            satirBasliklari.Add(Dil.C("Csv_Aciklama"));
            // Headers are joined without Temizle, so a localized header that contains a separator
            // would split into two columns.
            sb.Append(string.Join(";", satirBasliklari.ToArray())).Append(SatirSonu);
            // Rows come out in the order EstimateBuilder sorted them. Each row must add cells in
            // the same order as the headers above.
            foreach (var satir in doc.Rooms)
            {
                var alan = new List<string>
                {
                    satir.Level,
                    LocationLocalizer.LocalizeForCsv(satir.Location),
                    satir.PozNo,
                    CategoryLocalizer.LocalizeForCsv(satir.Category),
                    NumberFormatter.FormatTwoDecimals(satir.Length),
                    satir.Height != 0 ? NumberFormatter.FormatTwoDecimals(satir.Height) : "-",
                    NumberFormatter.FormatTwoDecimals(satir.GrossArea),
                    NumberFormatter.FormatTwoDecimals(satir.NetArea),
                    NumberFormatter.FormatTwoDecimals(satir.SoveArea),
                    NumberFormatter.FormatTwoDecimals(satir.PlasterArea),
                };
                if (boslukVar)
                {
                    alan.Add(NumberFormatter.FormatTwoDecimals(satir.AddedOpeningArea));
                    alan.Add(NumberFormatter.FormatTwoDecimals(satir.BilledArea));
                }
                alan.Add(NumberFormatter.FormatTwoDecimals(satir.Volume));
                alan.Add(satir.Note ?? "");
                Satir(sb, alan.ToArray());
            }
            sb.Append(SatirSonu).Append(Dil.C("Csv_PozOzeti")).Append(SatirSonu);
            var pozBasliklari = new List<string> { Dil.C("Csv_TipPoz"), Dil.C("Ortak_Adet"), Dil.C("Csv_ToplamUzunluk"), Dil.C("Csv_Brut"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_ToplamSivaAlani") };
            if (boslukVar)
            {
                pozBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                pozBasliklari.Add(Dil.C("Csv_ToplamFaturaAlani"));
            }
            pozBasliklari.Add(Dil.C("Csv_Hacim"));
            sb.Append(string.Join(";", pozBasliklari.ToArray())).Append(SatirSonu);
            // One row per level key. Rows follow the dictionary's own order, not the detail sort.
            foreach (var kv in doc.Zones)
            {
                var ozet = kv.Value;
                var alan = new List<string>
                {
                    kv.Key,
                    ozet.Count.ToString(),
                    NumberFormatter.FormatTwoDecimals(ozet.Length),
                    NumberFormatter.FormatTwoDecimals(ozet.GrossArea),
                    NumberFormatter.FormatTwoDecimals(ozet.NetArea),
                    NumberFormatter.FormatTwoDecimals(ozet.SoveArea),
                    NumberFormatter.FormatTwoDecimals(ozet.PlasterArea),
                };
                if (boslukVar)
                {
                    alan.Add(NumberFormatter.FormatTwoDecimals(ozet.AddedOpeningArea));
                    alan.Add(NumberFormatter.FormatTwoDecimals(ozet.BilledArea));
                }
                alan.Add(NumberFormatter.FormatTwoDecimals(ozet.Volume));
                Satir(sb, alan.ToArray());
            }

            sb.Append(SatirSonu).Append(Dil.C("Csv_MahalOzeti")).Append(SatirSonu);
            var mahalBasliklari = new List<string> { Dil.C("Csv_Mahal"), Dil.C("Csv_Eleman"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_SivaAlani") };
            if (boslukVar)
            {
                mahalBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                mahalBasliklari.Add(Dil.C("Csv_FaturaAlani"));
            }
            sb.Append(string.Join(";", mahalBasliklari.ToArray())).Append(SatirSonu);
            // Rows with no location are grouped under the localized Metraj_Mahalsiz label that
            // EstimateBuilder put in the key.
            foreach (var kv in doc.Materials)
            {
                var ozet = kv.Value;
                var alan = new List<string>
                {
                    LocationLocalizer.LocalizeForCsv(kv.Key),
                    ozet.Quantity.ToString(),
                    NumberFormatter.FormatTwoDecimals(ozet.NetArea),
                    NumberFormatter.FormatTwoDecimals(ozet.SoveArea),
                    NumberFormatter.FormatTwoDecimals(ozet.PlasterArea),
                };
                if (boslukVar)
                {
                    alan.Add(NumberFormatter.FormatTwoDecimals(ozet.AddedOpeningArea));
                    alan.Add(NumberFormatter.FormatTwoDecimals(ozet.BilledArea));
                }
                Satir(sb, alan.ToArray());
            }

            sb.Append(SatirSonu).Append(Dil.C("Csv_OlcuEsasi")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_TarifeBasligi")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_TarifeMetni")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_PozMiktari")).Append(SatirSonu);
            // A depth of zero or less prints a localized note in place of a number.
            sb.Append(Dil.C("Olcu_SoveDerinligi")).Append(";").Append(ayarlar.SoveDerinlikCm <= 0 ? Dil.C("Olcu_SoveKaynakKalinlik") : NumberFormatter.FormatTwoDecimals(ayarlar.SoveDerinlikCm)).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_SovePaylasimModu")).Append(";").Append(SivaAyarlari.SovePaylasimiKey(doc.Mode)).Append(SatirSonu);
            // The active sharing mode's total is printed next to the other mode's total, so both
            // allocations can be compared.
            sb.Append(Dil.CF("Olcu_SoveAktif", SivaAyarlari.SovePaylasimiKey(doc.Mode))).Append(";").Append(NumberFormatter.FormatTwoDecimals(Allocator.Total(doc.SoveAreas))).Append(SatirSonu);
            sb.Append(Dil.CF("Olcu_SoveDiger", SivaAyarlari.SovePaylasimiKey(ayarlar.TersPaylasim))).Append(";").Append(NumberFormatter.FormatTwoDecimals(Allocator.Total(doc.OtherModeSoveAreas))).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_KaplamaUyarisi")).Append(SatirSonu);
            // The rule section appears only under the same flag as the extra columns. KuralRaporu
            // relies on doc.Deductions being non-null, which the flag ensures.
            if (boslukVar)
            {
                KuralRaporu(sb, doc, ayarlar);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Explains the deduction rule: its threshold, partial band, counts per outcome, and
        /// physical versus billed totals.
        /// </summary>
        private static void KuralRaporu(StringBuilder sb, Estimate doc, SivaAyarlari ayarlar)
        {
            var kural = doc.Deductions;
            var par = kural.Rule;
            sb.Append(SatirSonu).Append(Dil.C("Csv_KuralEsasi")).Append(SatirSonu);
            sb.Append(Dil.C("Kural_Baslik")).Append(";").Append(RuleName(par.Rule)).Append(SatirSonu);
            if (!string.IsNullOrEmpty(par.SourceNote))
            {
                sb.Append(Dil.C("Kural_Atif")).Append(";").Append(par.SourceNote).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Esik")).Append(";").Append(NumberFormatter.FormatTwoDecimals(par.AreaThresholdM2)).Append(SatirSonu);
            // The band line is written only when a partial ratio is set. It does not test whether
            // the bounds form a valid range, while FactorFor does.
            if (par.PartialRatio > 0)
            {
                sb.Append(Dil.C("Kural_KismiBant")).Append(";").Append(NumberFormatter.FormatTwoDecimals(par.PartialLowerM2)).Append(" - ").Append(NumberFormatter.FormatTwoDecimals(par.PartialUpperM2)).Append(";").Append(NumberFormatter.FormatTwoDecimals(par.PartialRatio)).Append(SatirSonu);
            }
            if (par.DropsAtEdges)
            {
                sb.Append(Dil.C("Kural_KenarKurali")).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Dusulmeyen")).Append(";").Append(kural.FullCount.ToString()).Append(";").Append(NumberFormatter.FormatTwoDecimals(kural.FullArea)).Append(SatirSonu);
            if (kural.PartialCount > 0)
            {
                sb.Append(Dil.C("Kural_Kismi")).Append(";").Append(kural.PartialCount.ToString()).Append(";").Append(NumberFormatter.FormatTwoDecimals(kural.PartialArea)).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Dusulen")).Append(";").Append(kural.NoneCount.ToString()).Append(SatirSonu);
            if (kural.InvalidCount > 0)
            {
                sb.Append(Dil.C("Kural_Olculemeyen")).Append(";").Append(kural.InvalidCount.ToString()).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_FizikselToplam")).Append(";").Append(NumberFormatter.FormatTwoDecimals(doc.TotalPlasterArea)).Append(SatirSonu);
            sb.Append(Dil.C("Kural_FaturaToplam")).Append(";").Append(NumberFormatter.FormatTwoDecimals(doc.TotalBilledArea)).Append(SatirSonu);
            // The difference is billed minus physical, so it comes out positive when the billed
            // total is higher.
            sb.Append(Dil.C("Kural_Fark")).Append(";").Append(NumberFormatter.FormatTwoDecimals(doc.TotalBilledArea - doc.TotalPlasterArea)).Append(SatirSonu);
            if (kural.HasNoAddedArea)
            {
                sb.Append(Dil.C("Kural_FarkYok")).Append(SatirSonu);
            }
            if (par.DropsAtEdges)
            {
                sb.Append(Dil.C("Kural_Not_Kenar")).Append(SatirSonu);
            }
            if (par.Rule == OlcumKurali.Nrm2 && ayarlar != null && ayarlar.SoveDahil)
            {
                sb.Append(Dil.C("Kural_Not_Nrm2Sove")).Append(SatirSonu);
            }
            if (par.Rule == OlcumKurali.Din18350)
            {
                sb.Append(Dil.C("Kural_Not_KapsamDisi")).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Not_Kaynak")).Append(SatirSonu);
            sb.Append(Dil.C("Kural_Not_UygunlukIddiasiYok")).Append(SatirSonu);
        }

        /// <summary>
        /// Builds the resource key from the enum member name, so renaming a member breaks the
        /// lookup.
        /// </summary>
        public static string RuleName(OlcumKurali kural)
        {
            return Dil.C("AyarSecenek_OlcumKurali_" + kural.ToString());
        }

        /// <summary>
        /// Writes one row. Each cell is sanitized, and the row ends with CRLF.
        /// </summary>
        private static void Satir(StringBuilder sb, params string[] hucreler)
        {
            for (int i = 0; i < hucreler.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(Separator);
                }
                sb.Append(Temizle(hucreler[i]));
            }
            sb.Append(SatirSonu);
        }

        /// <summary>
        /// Replaces separators and line breaks with spaces so that a cell cannot split a column or
        /// a row. Null gives an empty cell.
        /// </summary>
        private static string Temizle(string hucre)
        {
            if (string.IsNullOrEmpty(hucre))
            {
                return "";
            }
            return hucre.Replace(Separator, " ").Replace("\r", " ").Replace("\n", " ");
        }

        public const string Separator = ";";
        private const string SatirSonu = "\r\n";
        /// <summary>
        /// Not used in this file. Callers that write bytes can put it first so the UTF-8 text is
        /// recognised as UTF-8.
        /// </summary>
        public static readonly byte[] Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };
    }
}
