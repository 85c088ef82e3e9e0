/*
 * Tests interior plastering of one room by SivaUretKomutu.SivaUret: plaster walls along each
 * straight boundary edge, four faces around a column in the room, sides and a soffit under a beam,
 * a ceiling under the slab above, and openings for doors. All of these are keyed by room id, room
 * name and source id, so a second run replaces them. Curved edges, and edges whose inward side
 * cannot be found, are skipped with warnings in the report.
 */
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Revit.Komutlar;
using WallDimensioning;
using Xunit;

namespace TelbeMex.Tests
{
    public class IcSivaTestleri
    {
        /// <summary>(0,0)-(g,d) alanını çevreleyen, 10 ft yüksek, 20 cm kalın dört duvar; bir döşeme tipi.</summary>
        private static (Document Belge, Level Kat, Wall[] Duvarlar) Duvarlar(double g, double d)
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            var tip = WallType.Create(belge, "Duvar 20", 0.656);
            FloorType.Create(belge, "Doseme 30", 1.0);
            // The axes sit 0.328 ft outside the rectangle, so the inner faces of the 0.656 ft
            // walls lie on (0,0)-(g,d), where the room is drawn.
            XYZ[] eksen = { new XYZ(-0.328, -0.328, 0), new XYZ(g + 0.328, -0.328, 0), new XYZ(g + 0.328, d + 0.328, 0), new XYZ(-0.328, d + 0.328, 0) };
            Wall[] duvarlar = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, 10, 0, false, false)).ToArray();
            return (belge, kat, duvarlar);
        }

        private static Room Oda(Document belge, Level kat, double g, double d)
        {
            var oda = Room.Create(belge, kat.Id, 9, new XYZ(0, 0, 0), new XYZ(g, 0, 0), new XYZ(g, d, 0), new XYZ(0, d, 0));
            // The name is part of the wall key and of the warnings, so the tests look plaster up
            // with "Salon".
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set("Salon");
            return oda;
        }

        private static Element[] Anahtarli(Document belge, string anahtar) =>
            new FilteredElementCollector(belge).Where(e => WallKeys.ReadWallKey(e) == anahtar).ToArray();

        /// <summary>
        /// Formats the text for a key with the invariant culture; the expected report lines below
        /// are built this way.
        /// </summary>
        private static string Bicim(string anahtar, params object[] args) => string.Format(CultureInfo.InvariantCulture, Dil.S(anahtar), args);

        [Fact]
        public void Mahal_duvar_kolon_kiris_tavan_ve_kapi_boslugu_ile_sivanir_ikinci_kosu_oncekini_yeniler()
        {
            var (belge, kat, duvarlar) = Duvarlar(20, 16);
            FamilyInstance.Create(belge, BuiltInCategory.OST_Doors, duvarlar[0], 5.328, 0, 3, 7);
            var kolon = FamilyInstance.Create(belge, BuiltInCategory.OST_Columns, kat.Id, new XYZ(14, 3, 0), new XYZ(15.5, 4.5, 10));
            // The beam crosses the whole room at y 9.5 to 10.5 with its bottom at 8 ft; the slab
            // below sits on a level at 10 ft and is 1 ft thick, so its underside is at 9.
            var kiris = FamilyInstance.Create(belge, BuiltInCategory.OST_StructuralFraming, kat.Id, new XYZ(-0.656, 9.5, 8), new XYZ(20.656, 10.5, 10));
            var doseme = new CurveLoop();
            XYZ[] k = { new XYZ(-0.656, -0.656, 0), new XYZ(20.656, -0.656, 0), new XYZ(20.656, 16.656, 0), new XYZ(-0.656, 16.656, 0) };
            for (int i = 0; i < 4; i++) doseme.Append(Line.CreateBound(k[i], k[(i + 1) % 4]));
            Floor.Create(belge, new[] { doseme }, FloorType.Create(belge, "Doseme 30 ust", 1.0).Id, Level.Create(belge, 10).Id);
            var oda = Oda(belge, kat, 20, 16);
            long odaId = oda.Id.Value;
            var cfg = new SivaAyarlari();

            new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);

            // Dört sınır duvarı, kaynak duvarlarına anahtarlı; uçları komşusunun ucuna değer.
            Wall[] sivalar = duvarlar.Select(d => (Wall)Anahtarli(belge, WallKeys.FormatWallKey("SIVA_AUTO", odaId, "Salon", d.Id.Value)).Single()).ToArray();
            XYZ[] uclar = sivalar.SelectMany(s => new[] { ((LocationCurve)s.Location).Curve.GetEndPoint(0), ((LocationCurve)s.Location).Curve.GetEndPoint(1) }).ToArray();
            // Each endpoint must match exactly two endpoints, itself and one neighbour's, so the
            // corners close with neither gap nor overlap.
            Assert.All(uclar, u => Assert.Equal(2, uclar.Count(v => v.DistanceTo(u) < 1e-9)));
            // 0.0328 ft is 1 cm: the axis of the 2 cm plaster lies half its thickness inside the x
            // = 0 boundary.
            Assert.Equal(0.0328, uclar.Min(u => u.X), 3);
            Assert.Equal(4, Anahtarli(belge, WallKeys.FormatColumnKey("SIVA_AUTO", odaId, kolon.Id.Value)).OfType<Wall>().Count());
            // Kiriş: iki yan duvar, altında üstü kirişin altına (8 ft) değen bir döşeme.
            Element[] kirisSivasi = Anahtarli(belge, WallKeys.FormatBeamKey("SIVA_AUTO", odaId, kiris.Id.Value));
            Assert.Equal(2, kirisSivasi.OfType<Wall>().Count());
            Assert.Equal(8.0, kirisSivasi.OfType<Floor>().Single().get_BoundingBox(null).Max.Z, 6);
            // Tavan, döşemenin alt yüzünde (9 ft); kiriş onu ikiye böler.
            Element[] tavan = Anahtarli(belge, WallKeys.FormatCeilingKey("SIVA_AUTO", odaId));
            Assert.Equal(2, tavan.Length);
            Assert.All(tavan, t => Assert.Equal(9.0, t.get_BoundingBox(null).Max.Z, 6));
            // Duvar sıvasının altına bindirme payı kadar girer: sınırdan 2 - 1,2 cm içeride başlar.
            Assert.Equal(UnitConverter.FromCentimeters(0.8), tavan.Min(t => t.get_BoundingBox(null).Min.X), 6);
            // Kapı, kendi sıva duvarında aynı genişlik ve yükseklikte bir boşluk olur.
            var bosluk = (Opening)sivalar[0].FindInserts(true, false, false, false).Select(belge.GetElement).Single(e => e is Opening);
            // Door trace: an offset of 5.328 from the wall start at x = -0.328 gives centre 5; a
            // width of 3 gives 3.5 to 6.5, and a sill of 0 with a height of 7 gives z 0 to 7.
            Assert.Equal(new[] { 3.5, 0.0, 6.5, 7.0 }, new[] { bosluk.BoundaryRect[0].X, bosluk.BoundaryRect[0].Z, bosluk.BoundaryRect[1].X, bosluk.BoundaryRect[1].Z }.Select(v => System.Math.Round(v, 6)));

            // This counts every keyed element, floors included; the second run must leave the same
            // number and report it as renewed.
            int ilkSayi = new FilteredElementCollector(belge).Count(e => WallKeys.HasWallKey(e));
            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);

            Assert.All(sivalar.Concat(kirisSivasi).Concat(tavan), e => Assert.False(e.IsValidObject));
            Assert.Equal(ilkSayi, new FilteredElementCollector(belge).Count(e => WallKeys.HasWallKey(e)));
            Assert.Contains(Bicim("Uretim_YenilenenDuvar", ilkSayi), rapor.Lines);
        }

        [Fact]
        public void Egri_sinir_kenari_uyariyla_atlanir()
        {
            var (belge, kat, duvarlar) = Duvarlar(20, 16);
            var oda = Oda(belge, kat, 20, 16);
            // Side 2 is the edge along duvarlar[2], so that wall gets a warning and no plaster,
            // while the other sides are still built.
            oda.BendSide(2, new XYZ(10, 15.5, 0));

            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, new SivaAyarlari());

            Assert.Contains(Bicim("Egri_UyariOda", "Salon", duvarlar[2].Id.Value), rapor.Warnings);
            Assert.DoesNotContain(new FilteredElementCollector(belge), e => WallKeys.ReadWallKey(e) == WallKeys.FormatWallKey("SIVA_AUTO", oda.Id.Value, "Salon", duvarlar[2].Id.Value));
            Assert.Equal(new[] { "Salon", "3", "1" }, rapor.Tables[0].Rows.Single().Take(3));
        }

        [Fact]
        public void Ic_yonu_bulunamayan_kenar_uyarilir()
        {
            // 3 cm genişliğinde mahal: kenarın iki yanındaki yoklama noktaları da mahal dışında kalır.
            var (belge, kat, _) = Duvarlar(10, 0.1);
            var oda = Oda(belge, kat, 10, 0.1);

            // With the ceiling off, only edges are tried; the test expects exactly two
            // inward-direction warnings and no keyed wall.
            var rapor = new SivaUretKomutu().SivaUret(belge, new[] { oda }, new SivaAyarlari { TavanUret = false });

            Assert.Equal(2, rapor.Warnings.Count(u => u == Dil.F("Uyari_IcYonBulunamadi", "Salon")));
            Assert.DoesNotContain(new FilteredElementCollector(belge).OfClass(typeof(Wall)), e => WallKeys.HasWallKey(e));
        }
    }
}
