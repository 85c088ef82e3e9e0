/*
 * Tests EstimateBuilder.BuildReport and CsvReportWriter.ExportCsv on line items and openings built
 * by hand, without a model. BuildReport matches each Opening to the item with the same Id and
 * applies the measuring rule and söve sharing in SivaAyarlari. ExportCsv turns the Estimate into
 * semicolon-separated lines with comma decimals: item rows, then per-poz and per-location
 * summaries, the söve totals under both sharing modes, and a rule section for rules other than the
 * Turkish one. The header has 12 columns under the Turkish rule and 14 under the other rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using Xunit;

namespace TelbeMex.Tests
{
    public class MetrajRaporuTestleri
    {
        /// <summary>
        /// Builds a line item. The argument order matches the CSV columns: level, location, poz,
        /// category, length, height, gross, net, volume.
        /// </summary>
        private static ProjectDetails Kalem(long id, string kat, string mahal, string poz, string kategori,
            double uzunluk, double yukseklik, double brut, double net, double hacim)
        {
            return new ProjectDetails { Id = id, Level = kat, Location = mahal, PozNo = poz, Category = kategori,
                Length = uzunluk, Height = yukseklik, GrossArea = brut, NetArea = net, Volume = hacim };
        }

        /// <summary>
        /// ExportCsv ends lines with CRLF, so the test splits on that exact pair.
        /// </summary>
        private static string[] Satirlar(string csv) => csv.Split(new[] { "\r\n" }, StringSplitOptions.None);

        [Fact]
        public void Turkiye_kuraliyla_satirlar_ozetler_ve_paylasim_toplamlari()
        {
            var ayarlar = new SivaAyarlari();   // Türkiye kuralı, Böl paylaşımı
            // The fourth item (0.01 m long, 0.0005 m²) is too small to measure and is skipped, so
            // SkippedCount becomes 1 and only three item rows are written.
            var kalemler = new[]
            {
                Kalem(1, "1. Kat", "101", "15.280.1001", "Duvar Sıvası", 4, 2.6, 10.4, 8.4, 0.2),
                Kalem(2, "1. Kat", "101", "15.280.1001", "Duvar Sıvası", 3, 2.6, 7.8, 7.8, 0.15),
                Kalem(3, "1. Kat", "101", "15.280.1002", "Tavan Sıvası", 4, 0, 12, 12, 0.24),
                Kalem(4, "1. Kat", "101", "15.280.1001", "Duvar Sıvası", 0.01, 2.6, 0.0005, 0.0005, 0),
            };
            // Bir kapının iki yüzü: aynı etiket, iki ayrı sıva elemanı.
            var acikliklar = new[]
            {
                new Opening { Id = 1, Perimeter = 1, SoveDepth = 0.5, Label = "K1", Width = 0.9, Height = 2.1, MeasuredArea = 1.89 },
                new Opening { Id = 2, Perimeter = 1, SoveDepth = 0.5, Label = "K1", Width = 0.9, Height = 2.1, MeasuredArea = 1.89 },
            };

            var tahmin = EstimateBuilder.BuildReport(kalemler, acikliklar, ayarlar);
            Assert.Equal(1, tahmin.SkippedCount);
            var satirlar = Satirlar(CsvReportWriter.ExportCsv(tahmin, ayarlar));

            Assert.Equal(12, satirlar[0].Split(';').Length);
            Assert.Equal("1. Kat;101;15.280.1001;" + Dil.C("Kategori_DuvarSivasi") + ";4,00;2,60;10,40;8,40;0,25;8,65;0,20;", satirlar[1]);
            Assert.Equal("1. Kat;101;15.280.1001;" + Dil.C("Kategori_DuvarSivasi") + ";3,00;2,60;7,80;7,80;0,25;8,05;0,15;", satirlar[2]);
            // The ceiling item has height 0, written as "-", and gets no söve.
            Assert.Equal("1. Kat;101;15.280.1002;" + Dil.C("Kategori_TavanSivasi") + ";4,00;-;12,00;12,00;0,00;12,00;0,24;", satirlar[3]);
            // Poz summary for the wall items: 2 rows, length 4 + 3 = 7, gross 10.4 + 7.8 = 18.2,
            // net 8.4 + 7.8 = 16.2, söve 0.5, total 16.7, volume 0.2 + 0.15 = 0.35.
            Assert.Contains("15.280.1001;2;7,00;18,20;16,20;0,50;16,70;0,35", satirlar);
            Assert.Contains("15.280.1002;1;4,00;12,00;12,00;0,00;12,00;0,24", satirlar);
            // Location 101: 3 items, net 8.4 + 7.8 + 12 = 28.2, plus 0.5 söve gives 28.7.
            Assert.Contains("101;3;28,20;0,50;28,70", satirlar);
            // The active mode (Bol) totals 0.50. The other mode line shows what Tam would give:
            // each face keeps its full 0.5, so 1.00.
            Assert.Contains(Dil.CF("Olcu_SoveAktif", SivaAyarlari.SovePaylasimiKey(SovePaylasimi.Bol)) + ";0,50", satirlar);
            Assert.Contains(Dil.CF("Olcu_SoveDiger", SivaAyarlari.SovePaylasimiKey(SovePaylasimi.Tam)) + ";1,00", satirlar);
            Assert.DoesNotContain(Dil.C("Csv_KuralEsasi"), satirlar);
        }

        [Fact]
        public void Baska_kuralda_ek_sutunlar_ve_kural_bolumu()
        {
            // Serbest rule: openings under 0.5 m² stay in, openings from 1 to 3 m² are half
            // deducted, openings at an edge are always deducted, and söve is counted in full on
            // each face.
            var ayarlar = new SivaAyarlari
            {
                OlcumKurali = OlcumKurali.Serbest, SerbestEsikM2 = 0.5, SerbestKismiAltM2 = 1, SerbestKismiUstM2 = 3,
                SerbestKismiOran = 0.5, SerbestKenardakiDusulur = true, SovePaylasim = SovePaylasimi.Tam,
            };
            var kalemler = new[] { Kalem(1, "Zemin", "", "P1", "Duvar Sıvası", 5, 3, 15, 8.6, 0.3) };
            // All five openings carry Id 1, so they all belong to the single item.
            var acikliklar = new[]
            {
                // eşik altı: düşülmez
                new Opening { Id = 1, Perimeter = 1, SoveDepth = 0.2, Label = "P", Width = 0.5, Height = 0.8, MeasuredArea = 0.4 },
                // kısmi bant: yarısı düşülür
                new Opening { Id = 1, Perimeter = 1, SoveDepth = 0.4, Label = "P", Width = 1, Height = 2, MeasuredArea = 2 },
                // bant üstü: tamamı düşülür
                new Opening { Id = 1, Width = 2, Height = 2, MeasuredArea = 4 },
                // kenarda: eşik altı olsa da düşülür
                new Opening { Id = 1, Width = 0.5, Height = 0.8, MeasuredArea = 0.4, IsAtEdge = true },
                // ölçülemeyen
                new Opening { Id = 1, Width = 0, Height = 2, MeasuredArea = 1 },
            };

            var tahmin = EstimateBuilder.BuildReport(kalemler, acikliklar, ayarlar);
            var satirlar = Satirlar(CsvReportWriter.ExportCsv(tahmin, ayarlar));

            Assert.Equal(14, satirlar[0].Split(';').Length);
            // Söve under Tam is 1 × 0.2 + 1 × 0.4 = 0.60, so 8.60 + 0.60 = 9.20. Added back: 0.4
            // (under threshold) + half of 2 = 1.0, which gives 1.40 and a total of 10.60. The 4 m²
            // opening and the edge opening are the 2 fully deducted; the zero-width one cannot be
            // measured.
            Assert.Equal("Zemin;;P1;" + Dil.C("Kategori_DuvarSivasi") + ";5,00;3,00;15,00;8,60;0,60;9,20;1,40;10,60;0,30;", satirlar[1]);
            // An item with an empty location is summarized under the localized no-location label.
            Assert.Contains(Dil.C("Metraj_Mahalsiz") + ";1;8,60;0,60;9,20;1,40;10,60", satirlar);
            Assert.Contains(Dil.C("Csv_KuralEsasi"), satirlar);
            Assert.Contains(Dil.C("Kural_Dusulmeyen") + ";1;0,40", satirlar);
            Assert.Contains(Dil.C("Kural_Kismi") + ";1;1,00", satirlar);
            Assert.Contains(Dil.C("Kural_Dusulen") + ";2", satirlar);
            Assert.Contains(Dil.C("Kural_Olculemeyen") + ";1", satirlar);
            Assert.Contains(Dil.C("Kural_Fark") + ";1,40", satirlar);
            Assert.Contains(Dil.C("Kural_KismiBant") + ";1,00 - 3,00;0,50", satirlar);
            Assert.Contains(Dil.CF("Olcu_SoveAktif", SivaAyarlari.SovePaylasimiKey(SovePaylasimi.Tam)) + ";0,60", satirlar);
            // The same söve shared under Bol would be 0.60 / 2 = 0.30.
            Assert.Contains(Dil.CF("Olcu_SoveDiger", SivaAyarlari.SovePaylasimiKey(SovePaylasimi.Bol)) + ";0,30", satirlar);
        }
    }
}
