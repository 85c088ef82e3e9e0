/*
 * Tests exterior plastering in two steps. DisSivaKomutu.KaynakDuvarlar picks the source walls,
 * either by an automatic search for walls with a room on one side or from the selection.
 * DisSivaUret then builds one keyed plaster wall outside each source wall, cuts openings for
 * inserts, plasters column faces that fall in no room, and on a later run replaces what the
 * earlier run made. Each test builds its own Document through the stub API, and plaster is found
 * again through the key WallKeys formats from the source id and a tag.
 */
using System.Collections.Generic;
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
    public class DisSivaTestleri
    {
        /// <summary>
        /// This is the tag for wall plaster in the exterior key; column face plaster uses "KOLON"
        /// instead.
        /// </summary>
        private const string Cephe = "(dış cephe)";

        /// <summary>
        /// (0,0)-(20,16) alanını çevreleyen dört dış duvar (20 cm, 10 ft), x = 10'da ortak duvar, iki yanında birer mahal.
        /// </summary>
        private static (Document Belge, Level Kat, Wall[] Dis, Wall Ortak) Model()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            var tip = WallType.Create(belge, "Duvar 20", 0.656);
            // The axes sit half of the 0.656 ft thickness outside the rectangle, so the inner
            // faces lie on x = 0, x = 20, y = 0 and y = 16; the shared wall's faces at 9.672 and
            // 10.328 bound the two rooms.
            XYZ[] eksen = { new XYZ(-0.328, -0.328, 0), new XYZ(20.328, -0.328, 0), new XYZ(20.328, 16.328, 0), new XYZ(-0.328, 16.328, 0) };
            Wall[] dis = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, 10, 0, false, false)).ToArray();
            Wall ortak = Wall.Create(belge, Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 16, 0)), tip.Id, kat.Id, 10, 0, false, false);
            Room.Create(belge, kat.Id, 9, new XYZ(0, 0, 0), new XYZ(9.672, 0, 0), new XYZ(9.672, 16, 0), new XYZ(0, 16, 0));
            Room.Create(belge, kat.Id, 9, new XYZ(10.328, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 16, 0), new XYZ(10.328, 16, 0));
            return (belge, kat, dis, ortak);
        }

        /// <summary>
        /// Returns every wall whose key equals the exterior key for this source and tag; callers
        /// use Single or Empty on the result to require exactly one plaster or none.
        /// </summary>
        private static Wall[] Sivasi(Document belge, Element kaynak, string kim = Cephe) =>
            new FilteredElementCollector(belge).OfClass(typeof(Wall)).Cast<Wall>()
                .Where(e => WallKeys.ReadWallKey(e) == WallKeys.FormatExteriorKey("SIVA_AUTO", kaynak.Id.Value, kim)).ToArray();

        private static XYZ Orta(Wall duvar) => ((LocationCurve)duvar.Location).Curve.Evaluate(0.5, true);

        [Fact]
        public void Her_dis_duvarin_dis_yuzune_pencere_boslugu_ile_sivanir_ortak_duvar_sivanmaz_ikinci_kosu_yeniler()
        {
            var (belge, kat, dis, ortak) = Model();
            FamilyInstance.Create(belge, BuiltInCategory.OST_Windows, dis[0], 5.328, 3, 4, 4);
            var cfg = new SivaAyarlari();
            var uyarilar = new List<string>();

            // An empty selection requests the automatic search; hata stays null when walls are
            // found.
            var duvarlar = DisSivaKomutu.KaynakDuvarlar(belge, new Wall[0], cfg, uyarilar, out string hata);
            new DisSivaKomutu().DisSivaUret(belge, duvarlar, false, cfg, uyarilar);

            Assert.Null(hata);
            Assert.Empty(uyarilar);
            Wall[] sivalar = dis.Select(d => Sivasi(belge, d).Single()).ToArray();
            Assert.Empty(Sivasi(belge, ortak));
            // Yapının ortasından (10, 8) bakınca her sıva, duvarının ekseninden yarım duvar ve yarım sıva kalınlığı dışarıdadır.
            var orta = new XYZ(10, 8, 0);
            // Worked example: the midpoint of dis[0], (10, -0.328), is 8.328 from (10, 8); its
            // plaster lies 0.328 further out to the outer face, plus 0.0492 ft (half of 3 cm), so
            // 8.705. (10, 8) is the centre, so it lies on each wall's perpendicular through the
            // midpoint, and the distances add along one line.
            double kaydirma = 0.328 + UnitConverter.FromCentimeters(3) / 2;
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(Orta(dis[i]).DistanceTo(orta) + kaydirma, Orta(sivalar[i]).DistanceTo(orta), 6);
                Assert.Equal(cfg.DisTipAdi, sivalar[i].WallType.Name);
                Assert.Equal(kat.Id, sivalar[i].LevelId);
                Assert.Equal(10.0, sivalar[i].get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            }
            // Pencere, sıvasında aynı genişlik ve kotlarla bir boşluk olur.
            var bosluk = (Opening)sivalar[0].FindInserts(true, false, false, false).Select(belge.GetElement).Single(e => e is Opening);
            // The expected corners read as an offset of 5.328 from the wall start at x = -0.328,
            // giving centre x = 5; a width of 4 gives x 3 to 7, and a sill of 3 plus a height of 4
            // gives z 3 to 7.
            Assert.Equal(new[] { 3.0, 3.0, 7.0, 7.0 }, new[] { bosluk.BoundaryRect[0].X, bosluk.BoundaryRect[0].Z, bosluk.BoundaryRect[1].X, bosluk.BoundaryRect[1].Z }.Select(v => System.Math.Round(v, 6)));

            // On the second run in the same document, the first plasters must be deleted rather
            // than duplicated, and the report counts four renewed.
            var rapor = new DisSivaKomutu().DisSivaUret(belge, DisSivaKomutu.KaynakDuvarlar(belge, new Wall[0], cfg, uyarilar, out _), false, cfg, uyarilar);

            Assert.All(sivalar, s => Assert.False(s.IsValidObject));
            Assert.All(dis, d => Assert.Single(Sivasi(belge, d)));
            Assert.Contains(Dil.F("Uretim_YenilenenDis", 4), rapor.Lines);
            Assert.Contains(Dil.F("Uretim_DisKaynak", Dil.S("Uretim_DisKaynak_Otomatik")), rapor.Lines);
        }

        [Fact]
        public void Secili_ic_duvar_uyariyla_atlanir_yalniz_secilenin_onceki_sivasi_yenilenir()
        {
            var (belge, _, dis, ortak) = Model();
            var cfg = new SivaAyarlari();
            var komut = new DisSivaKomutu();
            komut.DisSivaUret(belge, DisSivaKomutu.KaynakDuvarlar(belge, new Wall[0], cfg, new List<string>(), out _), false, cfg, new List<string>());
            Wall[] ilk = dis.Select(d => Sivasi(belge, d).Single()).ToArray();
            var uyarilar = new List<string>();

            // ortak has a room on both sides, so selecting it gives a warning with its id instead
            // of a source wall.
            var duvarlar = DisSivaKomutu.KaynakDuvarlar(belge, new[] { dis[1], ortak }, cfg, uyarilar, out string hata);
            // With true and a selection, only the earlier plaster of dis[1] is replaced; the other
            // three stay valid.
            var rapor = komut.DisSivaUret(belge, duvarlar, true, cfg, uyarilar);

            Assert.Null(hata);
            Assert.Same(dis[1], duvarlar.Single().Duvar);
            Assert.Contains(Dil.F("Uyari_IcDuvarAtlandi", ortak.Id.Value), rapor.Warnings);
            Assert.False(ilk[1].IsValidObject);
            Assert.All(new[] { ilk[0], ilk[2], ilk[3] }, s => Assert.True(s.IsValidObject));
            Assert.Single(Sivasi(belge, dis[1]));
            Assert.Contains(Dil.F("Uretim_YenilenenDis", 1), rapor.Lines);
            Assert.Contains(Dil.F("Uretim_DisKaynak", Dil.S("Uretim_DisKaynak_Secilen")), rapor.Lines);
        }

        [Fact]
        public void Giydirme_cephe_ve_eklentinin_sivasi_elenir_serbest_duvar_kendi_dis_yonunu_alir_mahal_yoksa_dis_duvar_bulunmaz()
        {
            var (belge, kat, dis, _) = Model();
            // A curtain-type wall and a wall of the add-in's own plaster type are both dropped
            // without a warning; when nothing remains, hata holds the message key, not translated
            // text.
            var cam = Wall.Create(belge, Line.CreateBound(new XYZ(0, -3, 0), new XYZ(20, -3, 0)), WallType.Create(belge, "Cam cephe", 0.1, WallKind.Curtain).Id, kat.Id, 10, 0, false, false);
            var siva = Wall.Create(belge, Line.CreateBound(new XYZ(0, -4, 0), new XYZ(20, -4, 0)), WallType.Create(belge, "SIVA_IC_2cm", 0.066).Id, kat.Id, 10, 0, false, false);
            var uyarilar = new List<string>();

            var duvarlar = DisSivaKomutu.KaynakDuvarlar(belge, new[] { cam, siva }, new SivaAyarlari(), uyarilar, out string hata);

            Assert.Empty(duvarlar);
            Assert.Empty(uyarilar);
            Assert.Equal("Hata_DisSivaHepsiElendi", hata);

            // Yanında mahal olmayan seçili duvar, duvarın kendi dış yüzüne (Orientation) sıvanır.
            var serbest = Wall.Create(belge, Line.CreateBound(new XYZ(0, -6, 0), new XYZ(20, -6, 0)), dis[0].GetTypeId(), kat.Id, 10, 0, false, false);
            var secilen = DisSivaKomutu.KaynakDuvarlar(belge, new[] { cam, siva, serbest }, new SivaAyarlari(), uyarilar, out hata).Single();
            Assert.Same(serbest, secilen.Duvar);
            // Dis is the outward direction; for a wall with no room beside it, Dis must equal the
            // wall's Orientation.
            Assert.Equal(0.0, secilen.Dis.DistanceTo(serbest.Orientation), 9);

            // Mahalsiz bir modelde hiçbir duvarın bir yanında mahal yoktur: dış duvar bulunmaz.
            var bos = new Document();
            var bosKat = Level.Create(bos, 0);
            Wall.Create(bos, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(20, 0, 0)), WallType.Create(bos, "Duvar 20", 0.656).Id, bosKat.Id, 10, 0, false, false);
            // With no rooms, no wall has a room on either side, so the automatic search finds
            // nothing and sets Hata_DisDuvarYok.
            Assert.Empty(DisSivaKomutu.KaynakDuvarlar(bos, new Wall[0], new SivaAyarlari(), uyarilar, out hata));
            Assert.Equal("Hata_DisDuvarYok", hata);
        }

        [Fact]
        public void Hicbir_mahale_dusmeyen_kolon_yuzleri_sivanir_mahal_icindeki_kolon_sivanmaz()
        {
            var (belge, kat, _, _) = Model();
            // This column spans x 24 to 25.5, outside both rooms; the next one lies inside the
            // left room, which spans x 0 to 9.672.
            var disKolon = FamilyInstance.Create(belge, BuiltInCategory.OST_Columns, kat.Id, new XYZ(24, 4, 0), new XYZ(25.5, 5.5, 10));
            var icKolon = FamilyInstance.Create(belge, BuiltInCategory.OST_Columns, kat.Id, new XYZ(4, 4, 0), new XYZ(5.5, 5.5, 10));
            var cfg = new SivaAyarlari();
            var komut = new DisSivaKomutu();

            var rapor = komut.DisSivaUret(belge, DisSivaKomutu.KaynakDuvarlar(belge, new Wall[0], cfg, new List<string>(), out _), false, cfg, new List<string>());

            Wall[] yuzler = Sivasi(belge, disKolon, "KOLON");
            Assert.Equal(4, yuzler.Length);
            // Her yüz sıvası kolon boyunca (1,5 ft) ve kolon yüzüne yarım sıva kalınlığı uzakta durur.
            Assert.All(yuzler, y => Assert.Equal(1.5, ((LocationCurve)y.Location).Curve.Length, 6));
            // Worked example: the west face is at x = 24, and its plaster's axis lies half the 3
            // cm thickness (0.0492 ft) further out, so the smallest midpoint x is 23.951.
            Assert.Equal(24 - UnitConverter.FromCentimeters(1.5), yuzler.Min(y => Orta(y).X), 6);
            Assert.Empty(Sivasi(belge, icKolon, "KOLON"));
            Assert.Contains(Dil.F("Uretim_DisKolonSivasi", 4), rapor.Lines);

            // Turning the column option off and running again removes the column plaster from the
            // previous run and reports the option as off.
            cfg.DisKolonSivasi = false;
            rapor = komut.DisSivaUret(belge, DisSivaKomutu.KaynakDuvarlar(belge, new Wall[0], cfg, new List<string>(), out _), false, cfg, new List<string>());

            Assert.Empty(Sivasi(belge, disKolon, "KOLON"));
            Assert.Contains(Dil.S("Uretim_DisKolonKapali"), rapor.Lines);
        }
    }
}
