/*
 * Checks the plaster return strips that SivaUretKomutu.SivaUret builds around windows and doors,
 * and the SectionCalculator rules that reject a strip outright. Each scenario builds a fresh
 * document from the Duvarlar and Oda helpers and runs generation with SivaAyarlari tuned to the
 * case. It then finds the produced elements through their stored side keys and compares rounded
 * bounding boxes, report lines and warnings. Expected boxes are written in feet, with S and the
 * closure depth converted from centimetres.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Sove;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Revit.Komutlar;
using WallDimensioning;
using Xunit;

namespace TelbeMex.Tests
{
    public class SoveTestleri
    {
        /// <summary>
        /// Expected strip thickness, 2 cm in model feet, which appears as the thin dimension of
        /// every expected box.
        /// </summary>
        private static readonly double S = UnitConverter.FromCentimeters(2);

        /// <summary>İç sıva test modeli: (0,0)-(20,16) çevresinde 20 cm kalın, 10 ft yüksek dört duvar, bir döşeme tipi.</summary>
        private static (Document Belge, Level Kat, Wall[] Duvarlar) Duvarlar()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            var tip = WallType.Create(belge, "Duvar 20", 0.656);
            FloorType.Create(belge, "Doseme 30", 1.0);
            // Wall axes sit half a thickness (0.328 of 0.656) outside the room, so the inner faces
            // land exactly on x = 0, x = 20, y = 0 and y = 16.
            XYZ[] eksen = { new XYZ(-0.328, -0.328, 0), new XYZ(20.328, -0.328, 0), new XYZ(20.328, 16.328, 0), new XYZ(-0.328, 16.328, 0) };
            // Index (i + 1) % 4 joins the last corner back to the first, closing the rectangle;
            // duvarlar[0] is the y = 0 wall and duvarlar[1] the x = 20 wall.
            Wall[] duvarlar = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, 10, 0, false, false)).ToArray();
            return (belge, kat, duvarlar);
        }

        /// <summary>
        /// Rooms always span y = 0 to 16 and vary only in x, which lets the two-room test split the
        /// rectangle on either side of a middle wall.
        /// </summary>
        private static Room Oda(Document belge, Level kat, double x0, double x1) =>
            Room.Create(belge, kat.Id, 9, new XYZ(x0, 0, 0), new XYZ(x1, 0, 0), new XYZ(x1, 16, 0), new XYZ(x0, 16, 0));

        /// <summary>
        /// Strips are found by the key written at generation, built from the room id, the "SOVE"
        /// marker and the edge name, which separates one room's edge from every other element.
        /// </summary>
        private static Element[] Sove(Document belge, Room oda, string kenar) =>
            new FilteredElementCollector(belge).Where(e => WallKeys.ReadWallKey(e) == WallKeys.FormatSideKey("SIVA_AUTO", oda.Id.Value, "SOVE", kenar)).ToArray();

        private static double[] Kutu(Element e)
        {
            BoundingBoxXYZ k = e.get_BoundingBox(null);
            // Rounding to four decimals lets exact array equality absorb floating error from unit
            // conversions; K applies the same rounding to the expected values.
            return new[] { k.Min.X, k.Min.Y, k.Min.Z, k.Max.X, k.Max.Y, k.Max.Z }.Select(v => System.Math.Round(v, 4)).ToArray();
        }

        private static double[] K(params double[] v) => v.Select(x => System.Math.Round(x, 4)).ToArray();

        [Fact]
        public void Pencereye_iki_yan_lento_denizlik_kapiya_denizliksiz_sove_kasa_duzlemine_kadar_uretilir_ikinci_kosu_yeniler()
        {
            var (belge, kat, duvarlar) = Duvarlar();
            // Position 10.328 is measured from the wall start at x = -0.328, so the 4 ft wide
            // window spans x = 8 to 12, with its sill at 3 and its head at 7.
            FamilyInstance.Create(belge, BuiltInCategory.OST_Windows, duvarlar[0], 10.328, 3, 4, 4);
            // The door's wall likewise starts at y = -0.328, so the door spans y = 6.5 to 9.5 and
            // rises from 0 to 7.
            FamilyInstance.Create(belge, BuiltInCategory.OST_Doors, duvarlar[1], 8.328, 0, 3, 7);
            var oda = Oda(belge, kat, 0, 20);
            var cfg = new SivaAyarlari { SoveModelle = true, SoveKapanisCm = 5, TavanUret = false };
            double l = UnitConverter.FromCentimeters(5);

            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);

            // Pencere (y = 0 yüzünde, -y yönünde 5 cm): yanlar kenarlarda, lento üstte, denizlik eşikte.
            // Kapı (x = 20 yüzünde, +x yönünde): iki yan ve lento, denizlik yok.
            Element[] solYan = Sove(belge, oda, "SolYan"), sagYan = Sove(belge, oda, "SagYan"), lento = Sove(belge, oda, "LentoAlti"), denizlik = Sove(belge, oda, "DenizlikUstu");
            // Side strips are walls ordered by minimum x, so the window's strip (x near 8 or 12)
            // comes before the door's (x from 20).
            Assert.Equal(new[] { K(12 - S, -l, 3, 12, 0, 7), K(20, 9.5 - S, 0, 20 + l, 9.5, 7) }, solYan.OfType<Wall>().Select(Kutu).OrderBy(k => k[0]));
            Assert.Equal(new[] { K(8, -l, 3, 8 + S, 0, 7), K(20, 6.5, 0, 20 + l, 6.5 + S, 7) }, sagYan.OfType<Wall>().Select(Kutu).OrderBy(k => k[0]));
            Assert.Equal(new[] { K(8, -l, 7 - S, 12, 0, 7), K(20, 6.5, 7 - S, 20 + l, 9.5, 7) }, lento.OfType<Floor>().Select(Kutu).OrderBy(k => k[0]));
            Assert.Equal(new[] { K(8, -l, 3, 12, 0, 3 + S) }, denizlik.OfType<Floor>().Select(Kutu));
            // Seven strips are expected: four for the window and three for the door. 33 is the sum
            // of their long sides: 4 + 4 + 4 + 4 for the window and 7 + 7 + 3 for the door.
            Assert.Contains(Dil.F("Sove_Uretildi", 7, UnitConverter.ToMeters(33)), rapor.Lines);

            new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);

            Element[] onceki = solYan.Concat(sagYan).Concat(lento).Concat(denizlik).ToArray();
            // Elements from the first run are no longer valid objects and the fresh count is again
            // seven, so the second run replaced the strips instead of adding to them.
            Assert.All(onceki, e => Assert.False(e.IsValidObject));
            Assert.Equal(7, new[] { "SolYan", "SagYan", "LentoAlti", "DenizlikUstu" }.Sum(k => Sove(belge, oda, k).Length));
        }

        [Fact]
        public void Kasa_bilinmeyince_iki_yuzden_orta_duzleme_kadar_uretilir_ve_yaklasik_uyarilir()
        {
            // Ortada x = 10 ekseninde bir duvar iki mahali ayırır; kapı onun ortasında.
            var (belge, kat, duvarlar) = Duvarlar();
            // The middle wall's faces sit at x = 9.672 and 10.328, which is where rooms a and b
            // end and begin.
            var orta = Wall.Create(belge, Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 16, 0)), duvarlar[0].WallType.Id, kat.Id, 10, 0, false, false);
            var kapi = FamilyInstance.Create(belge, BuiltInCategory.OST_Doors, orta, 8, 0, 3, 7);
            Room a = Oda(belge, kat, 0, 9.672), b = Oda(belge, kat, 10.328, 20);

            // SoveKapanisCm is left unset here, so each strip runs from its face only to the
            // wall's centre plane at x = 10.
            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { a, b }, new SivaAyarlari { SoveModelle = true, TavanUret = false });

            // Sol yüzün (a) şeritleri +x, sağ yüzünkiler (b) -x yönünde; ikisi de duvarın ortasında biter.
            Assert.Equal(K(9.672, 9.5 - S, 0, 10, 9.5, 7), Kutu(Sove(belge, a, "SolYan").Single()));
            // Room b's left side is at the y = 6.5 jamb while room a's is at y = 9.5, because the
            // two faces look in opposite directions.
            Assert.Equal(K(10, 6.5, 0, 10.328, 6.5 + S, 7), Kutu(Sove(belge, b, "SolYan").Single()));
            Assert.Equal(K(9.672, 6.5, 7 - S, 10, 9.5, 7), Kutu(Sove(belge, a, "LentoAlti").Single()));
            Assert.Equal(K(10, 6.5, 7 - S, 10.328, 9.5, 7), Kutu(Sove(belge, b, "LentoAlti").Single()));
            // The warning names the door by its element id, marking its strip depth as
            // approximate.
            Assert.Contains(Dil.F("Sove_YaklasikOlcu", kapi.Id.Value.ToString()), rapor.Warnings);
        }

        [Fact]
        public void Kapanis_mesafesi_karsi_yuzu_gecerse_sove_uretilmez_uyarilir()
        {
            var (belge, kat, duvarlar) = Duvarlar();
            var pencere = FamilyInstance.Create(belge, BuiltInCategory.OST_Windows, duvarlar[0], 10.328, 3, 4, 4);
            var oda = Oda(belge, kat, 0, 20);

            // 20 cm duvarda her yüzden 15 cm: kapanış (5 cm) başlangıçtan (15 cm) önce.
            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, new SivaAyarlari { SoveModelle = true, SoveKapanisCm = 15, TavanUret = false });

            // When the closure cannot be placed, the window is named in a warning and the report
            // counts zero strips of zero length.
            Assert.Contains(Dil.F("Sove_KapanisCozulemedi", pencere.Id.Value.ToString()), rapor.Warnings);
            Assert.Contains(Dil.F("Sove_Uretildi", 0, 0.0), rapor.Lines);
        }

        [Fact]
        public void SoveModelle_kapaliyken_sove_uretilmez()
        {
            var (belge, kat, duvarlar) = Duvarlar();
            FamilyInstance.Create(belge, BuiltInCategory.OST_Windows, duvarlar[0], 10.328, 3, 4, 4);
            var oda = Oda(belge, kat, 0, 20);

            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, new SivaAyarlari { TavanUret = false });

            Assert.Contains(Dil.S("Sove_Modellenmedi"), rapor.Lines);
            // No element in the document carries a key recognised as a strip status code.
            Assert.DoesNotContain(new FilteredElementCollector(belge), e => StatusCodes.IsSoveCode(WallKeys.ReadWallKey(e)));
        }

        [Fact]
        public void Kesit_hesabi_profilsiz_kapanissiz_yuzsuz_ve_kasanin_doldurdugu_kesiti_reddeder()
        {
            // The base section yields KasaTamKapatiyor because the casing runs from 0 to 0.656,
            // the full wall thickness; it has one active and one inactive opening flag.
            SectionInput Kesit() => new SectionInput
            {
                Span = 4, Depth = 4, Thickness = 0.656, ProfileSource = ProfilKaynagi.Kaba, ClosureSource = KapanisKaynagi.DogramaGeometrisi,
                StartPosition = 0, EndPosition = 0.656,
                Openings = { new LabeledFlag { Label = "a", Active = true }, new LabeledFlag { Label = "b" } },
            };
            // Each variant changes one field of a fresh base section, so each assertion isolates a
            // single rejection reason.
            var profilsiz = Kesit();
            profilsiz.ProfileSource = ProfilKaynagi.Yok;
            var kapanissiz = Kesit();
            kapanissiz.ClosureSource = KapanisKaynagi.Cozulemedi;
            var yuzsuz = Kesit();
            yuzsuz.Openings.Clear();

            Assert.Equal(SoveRet.ProfilOlcusuYok, SectionCalculator.Calculate(profilsiz).Result);
            Assert.Equal(SoveRet.KapanisDuzlemiCozulemedi, SectionCalculator.Calculate(kapanissiz).Result);
            Assert.Equal(SoveRet.KabukYok, SectionCalculator.Calculate(yuzsuz).Result);
            // Kasa iki yüz arasını doldurur: hiçbir yüze şerit kalmaz.
            Assert.Equal(SoveRet.KasaTamKapatiyor, SectionCalculator.Calculate(Kesit()).Result);
        }
    }
}
