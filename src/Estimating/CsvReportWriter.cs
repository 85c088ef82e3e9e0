/*
 * Writes an Estimate as semicolon-separated text with CRLF line ends, in up to five sections:
 * detail rows, a poz summary, a location summary, a measurement-basis block and a rule report. The
 * two extra columns for added opening area and billed area, and the rule report, depend on one
 * flag that is off for a Turkiye rule or missing deductions. Headers and cells are built as lists
 * in matching order. Data rows go through Satir and Temizle, which keep each cell on one line and
 * in one column.
 */
namespace Estimating
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using TelbeMex.Core.Config;
    using TelbeMex.Core.Yerellestirme;

    public static class CsvReportWriter
    {
        /// <summary>
        /// Needs a non-null tahmin with enumerable Rooms, Zones and Materials, and a non-null
        /// ayarlar, since the basis block reads its sove depth and reverse mode without a check.
        /// </summary>
        public static string ExportCsv(Estimate tahmin, SivaAyarlari ayarlar)
        {
            var sb = new StringBuilder();
            // Computed once and reused for every table, so header and cell counts stay equal in
            // all three.
            bool ekSutunlar = tahmin.Deductions != null && tahmin.Deductions.Rule.Rule != OlcumKurali.Turkiye;

            var satirBasliklari = new List<string> { Dil.C("Csv_Kat"), Dil.C("Csv_Mahal"), Dil.C("Csv_TipPoz"), Dil.C("Csv_Kategori"), Dil.C("Csv_Uzunluk"), Dil.C("Csv_Yukseklik"), Dil.C("Csv_Brut"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_SivaAlani") };
            if (ekSutunlar)
            {
                satirBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                satirBasliklari.Add(Dil.C("Csv_FaturaAlani"));
            }
            satirBasliklari.Add(Dil.C("Csv_Hacim"));
            satirBasliklari.Add(Dil.C("Csv_Aciklama"));
            sb.Append(string.Join(";", satirBasliklari.ToArray())).Append(SatirSonu);
            // Rows come out in the order EstimateBuilder sorted them. Each row must add cells in
            // the same order as the headers above.
            foreach (var satir in tahmin.Rooms)
            {
                // A height of 0 prints as - instead of a number. Location and category are
                // translated to the CSV language, while level, poz and note are written as stored.
                var hucreler = new List<string>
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
                if (ekSutunlar)
                {
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(satir.AddedOpeningArea));
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(satir.BilledArea));
                }
                // Volume always follows the optional pair, in this table and in the poz table.
                hucreler.Add(NumberFormatter.FormatTwoDecimals(satir.Volume));
                hucreler.Add(satir.Note ?? "");
                Satir(sb, hucreler.ToArray());
            }
            // Each later section starts with an empty line and then a title line.
            sb.Append(SatirSonu).Append(Dil.C("Csv_PozOzeti")).Append(SatirSonu);
            var pozBasliklari = new List<string> { Dil.C("Csv_TipPoz"), Dil.C("Ortak_Adet"), Dil.C("Csv_ToplamUzunluk"), Dil.C("Csv_Brut"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_ToplamSivaAlani") };
            if (ekSutunlar)
            {
                pozBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                pozBasliklari.Add(Dil.C("Csv_ToplamFaturaAlani"));
            }
            pozBasliklari.Add(Dil.C("Csv_Hacim"));
            sb.Append(string.Join(";", pozBasliklari.ToArray())).Append(SatirSonu);
            // The key is the poz number, and Count is how many detail rows had that poz.
            foreach (var kv in tahmin.Zones)
            {
                var ozet = kv.Value;
                var hucreler = new List<string>
                {
                    kv.Key,
                    ozet.Count.ToString(),
                    NumberFormatter.FormatTwoDecimals(ozet.Length),
                    NumberFormatter.FormatTwoDecimals(ozet.GrossArea),
                    NumberFormatter.FormatTwoDecimals(ozet.NetArea),
                    NumberFormatter.FormatTwoDecimals(ozet.SoveArea),
                    NumberFormatter.FormatTwoDecimals(ozet.PlasterArea),
                };
                if (ekSutunlar)
                {
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(ozet.AddedOpeningArea));
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(ozet.BilledArea));
                }
                hucreler.Add(NumberFormatter.FormatTwoDecimals(ozet.Volume));
                Satir(sb, hucreler.ToArray());
            }

            sb.Append(SatirSonu).Append(Dil.C("Csv_MahalOzeti")).Append(SatirSonu);
            var mahalBasliklari = new List<string> { Dil.C("Csv_Mahal"), Dil.C("Csv_Eleman"), Dil.C("Csv_Net"), Dil.C("Csv_Sove"), Dil.C("Csv_SivaAlani") };
            if (ekSutunlar)
            {
                mahalBasliklari.Add(Dil.C("Csv_EklenenBosluk"));
                mahalBasliklari.Add(Dil.C("Csv_FaturaAlani"));
            }
            sb.Append(string.Join(";", mahalBasliklari.ToArray())).Append(SatirSonu);
            // Rows with no location are grouped under the localized Metraj_Mahalsiz label that
            // EstimateBuilder put in the key.
            foreach (var kv in tahmin.Materials)
            {
                var ozet = kv.Value;
                // Quantity is the number of detail rows for the location; this table has no volume
                // column, so the extra cells close the row.
                var hucreler = new List<string>
                {
                    LocationLocalizer.LocalizeForCsv(kv.Key),
                    ozet.Quantity.ToString(),
                    NumberFormatter.FormatTwoDecimals(ozet.NetArea),
                    NumberFormatter.FormatTwoDecimals(ozet.SoveArea),
                    NumberFormatter.FormatTwoDecimals(ozet.PlasterArea),
                };
                if (ekSutunlar)
                {
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(ozet.AddedOpeningArea));
                    hucreler.Add(NumberFormatter.FormatTwoDecimals(ozet.BilledArea));
                }
                Satir(sb, hucreler.ToArray());
            }

            // The basis block is built with plain Append, so its text skips Temizle; most lines
            // have one cell, and the four value lines have two.
            sb.Append(SatirSonu).Append(Dil.C("Csv_OlcuEsasi")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_TarifeBasligi")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_TarifeMetni")).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_PozMiktari")).Append(SatirSonu);
            // A depth of 0 or less prints the Olcu_SoveKaynakKalinlik text instead of a number.
            sb.Append(Dil.C("Olcu_SoveDerinligi")).Append(";").Append(ayarlar.SoveDerinlikCm <= 0 ? Dil.C("Olcu_SoveKaynakKalinlik") : NumberFormatter.FormatTwoDecimals(ayarlar.SoveDerinlikCm)).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_SovePaylasimModu")).Append(";").Append(SivaAyarlari.SovePaylasimiKey(tahmin.Mode)).Append(SatirSonu);
            // The active total sums tahmin.SoveAreas, the values the rows used; the next line
            // totals the reverse mode, which no row uses.
            sb.Append(Dil.CF("Olcu_SoveAktif", SivaAyarlari.SovePaylasimiKey(tahmin.Mode))).Append(";").Append(NumberFormatter.FormatTwoDecimals(Allocator.Total(tahmin.SoveAreas))).Append(SatirSonu);
            sb.Append(Dil.CF("Olcu_SoveDiger", SivaAyarlari.SovePaylasimiKey(ayarlar.TersPaylasim))).Append(";").Append(NumberFormatter.FormatTwoDecimals(Allocator.Total(tahmin.OtherModeSoveAreas))).Append(SatirSonu);
            sb.Append(Dil.C("Olcu_KaplamaUyarisi")).Append(SatirSonu);
            // The rule section appears only under the same flag as the extra columns. KuralRaporu
            // relies on tahmin.Deductions being non-null, which the flag ensures.
            if (ekSutunlar)
            {
                KuralRaporu(sb, tahmin, ayarlar);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the rule report and needs tahmin.Deductions to be non-null. Optional lines appear
        /// only when their value is set: a non-empty source note, a ratio above 0, the edge rule,
        /// or partial and invalid counts above 0.
        /// </summary>
        private static void KuralRaporu(StringBuilder sb, Estimate tahmin, SivaAyarlari ayarlar)
        {
            var dusumler = tahmin.Deductions;
            var kural = dusumler.Rule;
            sb.Append(SatirSonu).Append(Dil.C("Csv_KuralEsasi")).Append(SatirSonu);
            sb.Append(Dil.C("Kural_Baslik")).Append(";").Append(RuleName(kural.Rule)).Append(SatirSonu);
            if (!string.IsNullOrEmpty(kural.SourceNote))
            {
                sb.Append(Dil.C("Kural_Atif")).Append(";").Append(kural.SourceNote).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Esik")).Append(";").Append(NumberFormatter.FormatTwoDecimals(kural.AreaThresholdM2)).Append(SatirSonu);
            if (kural.PartialRatio > 0)
            {
                // One line with three cells: the label, both band bounds joined by a dash, and the
                // ratio.
                sb.Append(Dil.C("Kural_KismiBant")).Append(";").Append(NumberFormatter.FormatTwoDecimals(kural.PartialLowerM2)).Append(" - ").Append(NumberFormatter.FormatTwoDecimals(kural.PartialUpperM2)).Append(";").Append(NumberFormatter.FormatTwoDecimals(kural.PartialRatio)).Append(SatirSonu);
            }
            if (kural.DropsAtEdges)
            {
                sb.Append(Dil.C("Kural_KenarKurali")).Append(SatirSonu);
            }
            // FullCount counts openings with portion 0, left wholly undeducted; NoneCount below
            // counts those with portion 1, fully deducted.
            sb.Append(Dil.C("Kural_Dusulmeyen")).Append(";").Append(dusumler.FullCount.ToString()).Append(";").Append(NumberFormatter.FormatTwoDecimals(dusumler.FullArea)).Append(SatirSonu);
            if (dusumler.PartialCount > 0)
            {
                sb.Append(Dil.C("Kural_Kismi")).Append(";").Append(dusumler.PartialCount.ToString()).Append(";").Append(NumberFormatter.FormatTwoDecimals(dusumler.PartialArea)).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Dusulen")).Append(";").Append(dusumler.NoneCount.ToString()).Append(SatirSonu);
            if (dusumler.InvalidCount > 0)
            {
                sb.Append(Dil.C("Kural_Olculemeyen")).Append(";").Append(dusumler.InvalidCount.ToString()).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_FizikselToplam")).Append(";").Append(NumberFormatter.FormatTwoDecimals(tahmin.TotalPlasterArea)).Append(SatirSonu);
            sb.Append(Dil.C("Kural_FaturaToplam")).Append(";").Append(NumberFormatter.FormatTwoDecimals(tahmin.TotalBilledArea)).Append(SatirSonu);
            // Billed minus physical; for example, billed 104,5 and physical 100,0 give 4,5.
            sb.Append(Dil.C("Kural_Fark")).Append(";").Append(NumberFormatter.FormatTwoDecimals(tahmin.TotalBilledArea - tahmin.TotalPlasterArea)).Append(SatirSonu);
            // HasNoAddedArea holds when TotalAddedArea is 0 or less, such as when every opening
            // was fully deducted or invalid.
            if (dusumler.HasNoAddedArea)
            {
                sb.Append(Dil.C("Kural_FarkYok")).Append(SatirSonu);
            }
            if (kural.DropsAtEdges)
            {
                sb.Append(Dil.C("Kural_Not_Kenar")).Append(SatirSonu);
            }
            // Needs both the Nrm2 rule and sove included in the settings.
            if (kural.Rule == OlcumKurali.Nrm2 && ayarlar != null && ayarlar.SoveDahil)
            {
                sb.Append(Dil.C("Kural_Not_Nrm2Sove")).Append(SatirSonu);
            }
            if (kural.Rule == OlcumKurali.Din18350)
            {
                sb.Append(Dil.C("Kural_Not_KapsamDisi")).Append(SatirSonu);
            }
            sb.Append(Dil.C("Kural_Not_Kaynak")).Append(SatirSonu);
            sb.Append(Dil.C("Kural_Not_UygunlukIddiasiYok")).Append(SatirSonu);
        }

        /// <summary>
        /// The key is built from the enum member name, so each OlcumKurali member needs a matching
        /// AyarSecenek_OlcumKurali_ key.
        /// </summary>
        public static string RuleName(OlcumKurali kural)
        {
            return Dil.C("AyarSecenek_OlcumKurali_" + kural.ToString());
        }

        /// <summary>
        /// Writes the cells separated by Separator and ends the line; an empty array still writes a
        /// line end.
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

        private static string Temizle(string hucre)
        {
            if (string.IsNullOrEmpty(hucre))
            {
                return "";
            }
            // Semicolons, CR and LF each become a space, so a cell cannot add columns or lines.
            return hucre.Replace(Separator, " ").Replace("\r", " ").Replace("\n", " ");
        }

        public const string Separator = ";";
        private const string SatirSonu = "\r\n";
        public static readonly byte[] Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };
    }
}
