/*
 * Tests SivaMetrajKomutu.Metraj, which reads plaster walls and floors marked by key strings
 * written with WallKeys. Each element it reads becomes a line item, openings cut into plaster
 * faces become Opening entries, and the result is an Estimate. The test geometry is given in
 * metres and converted to internal units through M and P. The estimate then feeds
 * CsvReportWriter.ExportCsv and SivaMetrajKomutu.Rapor, which must agree with the items on poz
 * numbers, locations, söve areas, deductions and warnings. Rapor also stores a user preference
 * during the CSV language test.
 */
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Revit.Komutlar;
using WallDimensioning;
using Xunit;

namespace TelbeMex.Tests
{
    public class SivaMetrajTestleri
    {
        /// <summary>
        /// Marker written into every key here; an element keyed with another marker is not read.
        /// </summary>
        private const string Isaret = "SIVA_AUTO";

        /// <summary>
        /// Metres to the model's internal length unit.
        /// </summary>
        private static double M(double metre) => UnitConverter.FromMeters(metre);

        private static XYZ P(double x, double y, double z = 0) => new XYZ(M(x), M(y), M(z));

        /// <summary>"Zemin" katında 4 x 3 m'lik 101 Salon; güneyindeki 20 cm'lik duvar sıvaların ana duvarı (y = -0,1 m).</summary>
        private static (Document Belge, Level Kat, Room Oda, Wall Ana) Model()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            kat.Name = "Zemin";
            // Wall axis at y = −0.1 with 0.2 m thickness puts its faces at y = 0 (room side) and y
            // = −0.2 (outside).
            var ana = Wall.Create(belge, Line.CreateBound(P(-0.2, -0.1), P(4.2, -0.1)), WallType.Create(belge, "Duvar 20", M(0.2)).Id, kat.Id, M(3), 0, false, false);
            var oda = Room.Create(belge, kat.Id, M(2.8), P(0, 0), P(4, 0), P(4, 3), P(0, 3));
            oda.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set("101");
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set("Salon");
            return (belge, kat, oda, ana);
        }

        private static Wall Duvar(Document belge, Level kat, WallType tip, XYZ a, XYZ b, double yukseklik, string anahtar)
        {
            var duvar = Wall.Create(belge, Line.CreateBound(a, b), tip.Id, kat.Id, M(yukseklik), 0, false, false);
            // Metraj identifies the element's role, its room and its host from this key.
            WallKeys.WriteWallKey(duvar, anahtar);
            return duvar;
        }

        private static Floor Doseme(Document belge, Level kat, FloorType tip, double x0, double y0, double x1, double y1, double kot, string anahtar)
        {
            XYZ[] k = { P(x0, y0), P(x1, y0), P(x1, y1), P(x0, y1) };
            var dongu = new CurveLoop();
            for (int i = 0; i < 4; i++)
                dongu.Append(Line.CreateBound(k[i], k[(i + 1) % 4]));
            var doseme = Floor.Create(belge, new[] { dongu }, tip.Id, kat.Id);
            // Sets the floor's offset above its level, so the top lies at kot metres.
            doseme.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(M(kot));
            // A null key leaves the floor unmarked, so Metraj does not read it.
            WallKeys.WriteWallKey(doseme, anahtar);
            return doseme;
        }

        /// <summary>Ana duvarın iki yüzündeki sıva: iç yüz (y = 0,01 m, 4 x 2,8 m) ve dış cephe (y = -0,215 m, 4,4 x 3 m).</summary>
        private static (Wall Ic, Wall Dis) IkiYuz(Document belge, Level kat, Room oda, Wall ana)
        {
            // The interior layer's axis at y = 0.01 with 2 cm thickness covers 0..0.02, on the
            // room side of the main wall. The exterior layer's axis at −0.215 with 3 cm covers
            // −0.2..−0.23.
            var ic = Duvar(belge, kat, WallType.Create(belge, "SIVA_IC_2cm", M(0.02)), P(0, 0.01), P(4, 0.01), 2.8,
                WallKeys.FormatWallKey(Isaret, oda.Id.Value, "101 Salon", ana.Id.Value));
            var dis = Duvar(belge, kat, WallType.Create(belge, "SIVA_DIS_3cm", M(0.03)), P(-0.2, -0.215), P(4.2, -0.215), 3,
                WallKeys.FormatExteriorKey(Isaret, ana.Id.Value, "G"));
            return (ic, dis);
        }

        /// <summary>Kapı (x 1,0 .. 1,9 m, 2,1 m yüksek) iki yüzün her birinde bir boşluk.</summary>
        private static void Kapi(Document belge, params Wall[] yuzler)
        {
            foreach (var yuz in yuzler)
            {
                // Each face gets its own opening at that face's axis y: x 1.0..1.9, z 0..2.1.
                double y = ((LocationCurve)yuz.Location).Curve.GetEndPoint(0).Y;
                belge.Create.NewOpening(yuz, new XYZ(M(1), y, 0), new XYZ(M(1.9), y, M(2.1)));
            }
        }

        [Fact]
        public void Ic_siva_uretiminden_sonra_satirlar_ozetler_ve_Nrm2_kural_bolumu()
        {
            // 4 x 3 m'lik 101 Salon; 20 cm'lik dört duvar (3 m), üstte 20 cm'lik döşeme (alt yüzü 2,8 m), güney duvarında 0,9 x 2,1 m kapı.
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            kat.Name = "Zemin";
            var tip = WallType.Create(belge, "Duvar 20", M(0.2));
            // Axes 0.1 m outside the room put the 0.2 m walls' inner faces on 0..4 × 0..3.
            XYZ[] eksen = { P(-0.1, -0.1), P(4.1, -0.1), P(4.1, 3.1), P(-0.1, 3.1) };
            Wall[] duvarlar = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, M(3), 0, false, false)).ToArray();
            // Door centred at 1.55 m with 0.9 m width spans x 1.1..2.0 on the south wall.
            FamilyInstance.Create(belge, BuiltInCategory.OST_Doors, duvarlar[0], M(1.55), 0, M(0.9), M(2.1));
            var ust = Level.Create(belge, M(3));
            Doseme(belge, ust, FloorType.Create(belge, "Doseme 20", M(0.2)), -0.2, -0.2, 4.2, 3.2, 0, null);
            var oda = Room.Create(belge, kat.Id, M(2.8), P(0, 0), P(4, 0), P(4, 3), P(0, 3));
            oda.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set("101");
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set("Salon");
            var cfg = new SivaAyarlari { OlcumKurali = OlcumKurali.Nrm2 };
            // Only the interior type gets a poz number; the ceiling type has none, so its row
            // shows the type name SIVA_TAVAN_2cm.
            cfg.PozNolari["SIVA_IC_2cm"] = "15.280.1001";
            new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);

            var metraj = SivaMetrajKomutu.Metraj(belge, cfg);

            // Sıva duvarları 2,8 m yüksek, köşelerde kesişir (4 - 2 x 1 cm); kapılı duvarın söveye payı 5,1 m x 20 cm.
            var satirlar = CsvReportWriter.ExportCsv(metraj.Tahmin, cfg).Split(new[] { "\r\n" }, System.StringSplitOptions.None);
            // First row: gross 3.98 × 2.8 = 11.144, net 11.144 − 1.89 = 9.254, volume 9.254 × 0.02
            // ≈ 0.19. Rows without openings: 11.144 × 0.02 ≈ 0.22.
            string duvar = "Zemin;101 Salon;15.280.1001;" + Dil.C("Kategori_DuvarSivasi") + ";";
            Assert.Equal(new[]
            {
                duvar + "3,98;2,80;11,14;9,25;1,02;10,27;0,00;10,27;0,19;" + Dil.C("Poz_IcDuvar"),
                duvar + "2,98;2,80;8,34;8,34;0,00;8,34;0,00;8,34;0,17;" + Dil.C("Poz_IcDuvar"),
                duvar + "3,98;2,80;11,14;11,14;0,00;11,14;0,00;11,14;0,22;" + Dil.C("Poz_IcDuvar"),
                duvar + "2,98;2,80;8,34;8,34;0,00;8,34;0,00;8,34;0,17;" + Dil.C("Poz_IcDuvar"),
                "Zemin;101 Salon;SIVA_TAVAN_2cm;" + Dil.C("Kategori_TavanSivasi") + ";3,98;-;11,89;11,89;0,00;11,89;0,00;11,89;0,24;" + Dil.C("Poz_Tavan"),
            }, satirlar.Skip(1).Take(5));
            // Poz summary: length 3.98 + 2.98 + 3.98 + 2.98 = 13.92, net 38.976 − 1.89 ≈ 37.09,
            // plus 1.02 söve gives 38.11.
            Assert.Contains("15.280.1001;4;13,92;38,98;37,09;1,02;38,11;0,00;38,11;0,74", satirlar);
            // Location summary: 5 rows, with the wall net 37.09 and ceiling 11.89 giving 48.97.
            Assert.Contains("101 Salon;5;48,97;1,02;49,99;0,00;49,99", satirlar);
            var tahmin = metraj.Tahmin;
            // Plaster areas summed over rows, zones and materials must agree to 9 decimals.
            Assert.Equal(tahmin.Rooms.Sum(r => r.PlasterArea), tahmin.Zones.Values.Sum(z => z.PlasterArea), 9);
            Assert.Equal(tahmin.Rooms.Sum(r => r.PlasterArea), tahmin.Materials.Values.Sum(m => m.PlasterArea), 9);
            // NRM2: 1,89 m²'lik kapı 1 m²'lik eşiğin üstünde, düşülür.
            Assert.Contains(Dil.C("Csv_KuralEsasi"), satirlar);
            Assert.Contains(Dil.C("Kural_Dusulmeyen") + ";0;0,00", satirlar);
            Assert.Contains(Dil.C("Kural_Dusulen") + ";1", satirlar);
        }

        [Fact]
        public void Sivanin_her_turu_kat_mahal_poz_ve_kategoriyle_bir_satir_olur()
        {
            var (belge, kat, oda, ana) = Model();
            var (ic, dis) = IkiYuz(belge, kat, oda, ana);
            var icTip = (WallType)belge.GetElement(ic.GetTypeId());
            long odaId = oda.Id.Value;
            // Column and end-cap pieces use the interior type and are reported as wall plaster.
            // The beam side and beam underside share beam key 998.
            var kolon = Duvar(belge, kat, icTip, P(2, 2.99), P(2.4, 2.99), 2.8, WallKeys.FormatColumnKey(Isaret, odaId, 999));
            var kirisYan = Duvar(belge, kat, WallType.Create(belge, "SIVA_KIRIS_2cm", M(0.02)), P(0, 1.39), P(4, 1.39), 0.3, WallKeys.FormatBeamKey(Isaret, odaId, 998));
            var kirisAlt = Doseme(belge, kat, FloorType.Create(belge, "SIVA_KIRISALTI_2cm", M(0.02)), 0, 1.4, 4, 1.6, 2.5, WallKeys.FormatBeamKey(Isaret, odaId, 998));
            var tavanTip = FloorType.Create(belge, "SIVA_TAVAN_2cm", M(0.02));
            var tavan = Doseme(belge, kat, tavanTip, 0, 0, 4, 3, 2.8, WallKeys.FormatCeilingKey(Isaret, odaId));
            var uc = Duvar(belge, kat, icTip, P(3.99, 0), P(3.99, 0.3), 2.8, WallKeys.FormatEndCapKey(Isaret, odaId, ana.Id.Value));
            // Okunmayanlar: sıva tipi olmayan, başka işaretli, anahtarsız.
            Duvar(belge, kat, (WallType)belge.GetElement(ana.GetTypeId()), P(0, 5), P(4, 5), 2.8, WallKeys.FormatWallKey(Isaret, odaId, "101 Salon", null));
            // Keyed with a marker other than SIVA_AUTO, so it is ignored.
            Duvar(belge, kat, icTip, P(0, 6), P(4, 6), 2.8, "BASKA|" + odaId + "|X");
            // Plaster floor type with no key, so it is ignored.
            Doseme(belge, kat, tavanTip, 0, 7, 4, 8, 2.8, null);
            var cfg = new SivaAyarlari();
            cfg.PozNolari["SIVA_IC_2cm"] = "15.280.1001";

            var metraj = SivaMetrajKomutu.Metraj(belge, cfg);

            var kalemler = metraj.Kalemler.ToDictionary(k => k.Id);
            Element[] okunanlar = { ic, dis, kolon, kirisYan, kirisAlt, tavan, uc };
            Assert.Equal(okunanlar.Select(e => e.Id.Value).OrderBy(v => v), kalemler.Keys.OrderBy(v => v));
            Assert.All(kalemler.Values, k => Assert.Equal("Zemin", k.Level));
            Assert.Equal(new[] { PlasterLabels.WallPlaster, PlasterLabels.WallPlaster, PlasterLabels.WallPlaster, PlasterLabels.BeamSidePlaster,
                PlasterLabels.BeamUnderPlaster, PlasterLabels.CeilingPlaster, PlasterLabels.WallPlaster }, okunanlar.Select(e => kalemler[e.Id.Value].Category));
            // The exterior face is reported under the external facade label instead of the room.
            Assert.Equal(LocationLocalizer.ExternalFacadeLabel, kalemler[dis.Id.Value].Location);
            Assert.All(okunanlar.Where(e => e != dis), e => Assert.Equal("101 Salon", kalemler[e.Id.Value].Location));
            // Types without a poz mapping fall back to their type name as poz number.
            Assert.Equal(new[] { "15.280.1001", "SIVA_DIS_3cm", "15.280.1001", "SIVA_KIRIS_2cm", "SIVA_KIRISALTI_2cm", "SIVA_TAVAN_2cm", "15.280.1001" },
                okunanlar.Select(e => kalemler[e.Id.Value].PozNo));
            // Each type without a poz mapping is listed once.
            Assert.Equal(new[] { "SIVA_DIS_3cm", "SIVA_KIRISALTI_2cm", "SIVA_KIRIS_2cm", "SIVA_TAVAN_2cm" }, metraj.PozNosuzTipler);
            Assert.Equal(Dil.C("Poz_IcDuvar"), kalemler[ic.Id.Value].Notes);

            var duvar = kalemler[kolon.Id.Value];
            // Column piece: 0.4 × 2.8 = 1.12 m², volume 1.12 × 0.02 = 0.0224.
            Assert.Equal(new[] { 0.4, 2.8, 1.12, 1.12, 0.0224 }, new[] { duvar.Length, duvar.Height, duvar.GrossArea, duvar.NetArea, duvar.Volume }.Select(v => System.Math.Round(v, 6)));
            var doseme = kalemler[tavan.Id.Value];
            // Floors report height 0; 4 × 3 = 12 m² and 12 × 0.02 = 0.24.
            Assert.Equal(new[] { 4, 0, 12, 12, 0.24 }, new[] { doseme.Length, doseme.Height, doseme.GrossArea, doseme.NetArea, doseme.Volume }.Select(v => System.Math.Round(v, 6)));
        }

        [Fact]
        public void Kapinin_iki_yuzu_soveyi_boler_Nrm2_esik_alti_pencereyi_dusmez()
        {
            var (belge, kat, oda, ana) = Model();
            var (ic, dis) = IkiYuz(belge, kat, oda, ana);
            Kapi(belge, ic, dis);
            // Yalnız iç yüzde, duvar ucuna ve tabana değmeyen 0,8 x 1,0 m pencere.
            belge.Create.NewOpening(ic, P(2.5, 0.01, 1), P(3.3, 0.01, 2));
            var cfg = new SivaAyarlari { OlcumKurali = OlcumKurali.Nrm2 };

            var metraj = SivaMetrajKomutu.Metraj(belge, cfg);

            // Doors are told from the window by width, 0.9 against 0.8, and come back in face
            // order: interior first, then exterior.
            var kapilar = metraj.Acikliklar.Where(a => a.Width > 0.85).ToList();
            Assert.Equal(new[] { ic.Id.Value, dis.Id.Value }, kapilar.Select(a => a.Id));
            Assert.NotNull(kapilar[0].Label);
            // The two faces of the same door share one label, which is how their söve gets shared;
            // the window has a label of its own.
            Assert.Equal(kapilar[0].Label, kapilar[1].Label);
            Assert.NotEqual(kapilar[0].Label, metraj.Acikliklar.Single(a => a.Width < 0.85).Label);
            Assert.All(kapilar, a => Assert.True(a.IsAtEdge));
            var pencere = metraj.Acikliklar.Single(a => a.Width < 0.85);
            Assert.False(pencere.IsAtEdge);
            // Window 0.8 wide × 1.0 high = 0.8 m².
            Assert.Equal(0.8, pencere.Area, 9);

            // Söve derinliği 0: ana duvarın 20 cm'i. Kapı çevresi 2 x 2,1 + 0,9 = 5,1 m iki yüze bölünür; pencereninki 3,6 m.
            var icSatir = metraj.Tahmin.Rooms.Single(r => r.Id == ic.Id.Value);
            var disSatir = metraj.Tahmin.Rooms.Single(r => r.Id == dis.Id.Value);
            // Gross 4 × 2.8 = 11.2 and net 11.2 − 1.89 − 0.8 = 8.51. Söve: half of 5.1 × 0.2
            // (0.51) plus the window's 3.6 × 0.2 (0.72) on the interior row, and 0.51 alone on the
            // exterior row.
            Assert.Equal(11.2, icSatir.GrossArea, 9);
            Assert.Equal(11.2 - 1.89 - 0.8, icSatir.NetArea, 9);
            Assert.Equal(5.1 * 0.2 / 2 + 3.6 * 0.2, icSatir.SoveArea, 9);
            Assert.Equal(5.1 * 0.2 / 2, disSatir.SoveArea, 9);
            // NRM2: 1 m²'lik eşiğin altındaki pencere düşülmez (geri eklenir); tabana değen kapı düşülür.
            Assert.Equal(0.8, icSatir.AddedOpeningArea, 9);
            Assert.Equal(0, disSatir.AddedOpeningArea);
            Assert.Equal((1, 2), (metraj.Tahmin.Deductions.FullCount, metraj.Tahmin.Deductions.NoneCount));
            var csv = CsvReportWriter.ExportCsv(metraj.Tahmin, cfg);
            Assert.Contains("\r\n" + Dil.C("Kural_Dusulmeyen") + ";1;0,80\r\n", csv);

            // A depth set in the config replaces the host wall's 20 cm: 5.1 × 0.05 / 2 + 3.6 ×
            // 0.05.
            cfg.SoveDerinlikCm = 5;
            icSatir = SivaMetrajKomutu.Metraj(belge, cfg).Tahmin.Rooms.Single(r => r.Id == ic.Id.Value);
            Assert.Equal(5.1 * 0.05 / 2 + 3.6 * 0.05, icSatir.SoveArea, 9);
        }

        [Fact]
        public void Csv_BOM_ile_CSV_dilinde_yazilir_rapor_tablolari_ve_uyarilari()
        {
            var (belge, kat, oda, ana) = Model();
            var (ic, dis) = IkiYuz(belge, kat, oda, ana);
            Kapi(belge, ic);
            // Alanı ölçülemeyecek kadar küçük bir parça (1 cm x 2 cm).
            Duvar(belge, kat, (WallType)belge.GetElement(ic.GetTypeId()), P(0, 2), P(0.01, 2), 0.02,
                WallKeys.FormatWallKey(Isaret, oda.Id.Value, "101 Salon", ana.Id.Value));
            // SoveDahil false leaves söve out and adds a warning; only the exterior type gets a
            // poz number.
            var cfg = new SivaAyarlari { SoveDahil = false };
            cfg.PozNolari["SIVA_DIS_3cm"] = "15.280.1003";
            string yol = Path.Combine(TestOrtami.YeniKlasor(), "metraj.csv");
            try
            {
                // Sets the preferences to a Turkish interface with Spanish CSV, so the file uses
                // Spanish headers and labels while the report stays Turkish.
                KullaniciTercihi.Kaydet(false, DilKodu.Tr, CsvBolgesi.Es);
                var metraj = SivaMetrajKomutu.Metraj(belge, cfg);
                SivaMetrajKomutu.CsvYaz(yol, metraj.Tahmin, cfg);
                var rapor = SivaMetrajKomutu.Rapor(metraj.Tahmin, cfg, metraj.PozNosuzTipler);

                byte[] bayt = File.ReadAllBytes(yol);
                // The file starts with the 3-byte UTF-8 BOM. The text is decoded from byte 3 so
                // the BOM is not read as a character.
                Assert.Equal(CsvReportWriter.Utf8Bom, bayt.Take(3));
                string metin = new UTF8Encoding(false).GetString(bayt, 3, bayt.Length - 3);
                Assert.StartsWith(Dil.S(DilKodu.Es, "Csv_Kat") + ";" + Dil.S(DilKodu.Es, "Csv_Mahal") + ";", metin);
                Assert.Contains(";" + Dil.S(DilKodu.Es, "Mahal_DisCephe") + ";15.280.1003;", metin);

                Assert.Equal(Dil.S("Metraj_RaporBasligi"), rapor.Title);
                // The mapped exterior poz is listed first, then the interior type by name because
                // it has no poz.
                Assert.Equal(new[] { "15.280.1003", "SIVA_IC_2cm" }, rapor.Tables[0].Rows.Select(r => r[0]));
                Assert.Equal(new[] { Dil.S("Mahal_DisCephe"), "101 Salon" }, rapor.Tables[1].Rows.Select(r => r[0]));
                Assert.Equal(new[] { "0,00", "0,00" }, rapor.Tables[2].Rows.Select(r => r[1]));
                Assert.Equal(new[]
                {
                    Dil.F("Metraj_Uyari_AtlananBos", 1),
                    Dil.F("Metraj_Uyari_PozNoYok", "SIVA_IC_2cm"),
                    Dil.S("Metraj_Uyari_SoveDahilDegil"),
                }, rapor.Warnings);
            }
            finally
            {
                // Puts the preferences back to CSV-follows-language and deletes the file, so later
                // tests do not see the Spanish CSV setting.
                KullaniciTercihi.Kaydet(true, DilKodu.Tr, CsvBolgesi.DilIleAyni);
                File.Delete(KullaniciTercihi.DosyaYolu);
            }
        }
    }
}
