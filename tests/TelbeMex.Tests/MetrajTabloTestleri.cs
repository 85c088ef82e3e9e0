/*
 * Tests MetrajTabloKomutu.MetrajTablosu on a model with one plastered room. The Estimate comes
 * from SivaMetrajKomutu.Metraj, and MetrajTablosu binds the shared parameters, writes each row's
 * values onto its element and builds or refreshes one schedule named by the config. It can also
 * place that schedule on a given sheet, and its report's Lines and Warnings are checked against
 * localized messages. Repeated runs must reuse the same schedule and place it only once.
 */
using System.Globalization;
using System.Linq;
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
    public class MetrajTabloTestleri
    {
        /// <summary>20 x 16 ft'lik "Salon" mahalini çevreleyen dört duvar ve güney duvarında bir kapı; iç sıvası üretilmiş.</summary>
        private static (Document Belge, SivaAyarlari Cfg) SivaliModel()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            var tip = WallType.Create(belge, "Duvar 20", 0.656);
            FloorType.Create(belge, "Doseme 30", 1.0);
            // Corner axes sit half the 0.656 ft wall thickness outside the room, so the inner
            // faces land on the room outline 0..20 × 0..16.
            XYZ[] eksen = { new XYZ(-0.328, -0.328, 0), new XYZ(20.328, -0.328, 0), new XYZ(20.328, 16.328, 0), new XYZ(-0.328, 16.328, 0) };
            // Wall i runs from corner i to corner (i + 1) mod 4, closing the loop. Wall 0 is the
            // south wall that takes the door.
            Wall[] duvarlar = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, 10, 0, false, false)).ToArray();
            FamilyInstance.Create(belge, BuiltInCategory.OST_Doors, duvarlar[0], 5.328, 0, 3, 7);
            var oda = Room.Create(belge, kat.Id, 9, new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 16, 0), new XYZ(0, 16, 0));
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set("Salon");
            var cfg = new SivaAyarlari();
            // Plaster generation creates the plaster elements that Metraj then reads into rows.
            new SivaUretKomutu().SivaUret(belge, new[] { oda }, cfg);
            return (belge, cfg);
        }

        /// <summary>
        /// Formats with the invariant culture so expected lines built with numbers do not depend on
        /// the test machine's culture.
        /// </summary>
        private static string Bicim(string anahtar, params object[] args) => string.Format(CultureInfo.InvariantCulture, Dil.S(anahtar), args);

        private static ViewSchedule[] Tablolar(Document belge) => new FilteredElementCollector(belge).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().ToArray();

        [Fact]
        public void Parametreler_baglanir_her_sivaya_metraj_satiri_yazilir_tablo_kurulur_ikinci_kosu_yeniler()
        {
            var (belge, cfg) = SivaliModel();
            Estimate tahmin = SivaMetrajKomutu.Metraj(belge, cfg).Tahmin;

            // A null sheet means the schedule is built but placed nowhere.
            var rapor = new MetrajTabloKomutu().MetrajTablosu(belge, cfg, tahmin, null);

            Assert.True(SharedParameters.HasAllParameters(belge));
            Assert.Contains(Bicim("Metraj_PaylasilanParametre", SharedParameters.GetParameterFilePath()), rapor.Lines);
            // Bağlama uyarısız; projenin ondalık ayırıcısı (stand-in'de nokta) uyarılır.
            Assert.Equal(new[] { Dil.S("Metraj_Uyari_OndalikNokta") }, rapor.Warnings);
            Assert.Contains(tahmin.Rooms, s => s.SoveArea > 0);
            foreach (RoomRecord satir in tahmin.Rooms)
            {
                // Each row's Id is the id of a plaster element. Walls carry the interior wall poz
                // name and every other element the ceiling name.
                Element e = belge.GetElement(new ElementId(satir.Id));
                string pozAdi = Dil.S(e is Wall ? "Poz_IcDuvar" : "Poz_Tavan");
                Assert.Equal(new[] { satir.PozNo, pozAdi, satir.Location }, new[] { "SVT_POZ", "SVT_POZ_ADI", "SVT_MAHAL" }.Select(p => e.LookupParameter(p).AsString()));
                // Area parameters are stored in internal units. They are converted back to m² and
                // both sides are rounded to 9 decimals so conversion noise does not fail the
                // comparison.
                Assert.Equal(new[] { satir.NetArea, satir.SoveArea, satir.PlasterArea }.Select(v => System.Math.Round(v, 9)),
                    new[] { "SVT_NET_ALAN", "SVT_SOVE_ALAN", "SVT_SIVA_ALANI" }.Select(p => System.Math.Round(UnitConverter.ToSquareMeters(e.LookupParameter(p).AsDouble()), 9)));
            }
            Assert.Contains(Bicim("Metraj_ParametresiYazilan", tahmin.Rooms.Count), rapor.Lines);
            ViewSchedule tablo = Tablolar(belge).Single();
            Assert.Equal(cfg.MetrajTabloAdi, tablo.Name);
            // Schedule fields must follow ScheduleHelpers.ColumnDefinitions in order.
            Assert.Equal(ScheduleHelpers.ColumnDefinitions.Select(c => c.ColumnHeading), tablo.Definition.GetFieldOrder().Select(id => tablo.Definition.GetField(id).ColumnHeading));
            Assert.Contains(Bicim("Metraj_YeniOlusturuldu", cfg.MetrajTabloAdi), rapor.Lines);

            // A second run with a freshly computed Estimate must keep the same schedule element,
            // refresh it without adding fields (still 6) and skip the shared-parameter line, since
            // the parameters are already bound.
            var ikinci = new MetrajTabloKomutu().MetrajTablosu(belge, cfg, SivaMetrajKomutu.Metraj(belge, cfg).Tahmin, null);

            Assert.Equal(tablo.Id, Tablolar(belge).Single().Id);
            Assert.Equal(6, tablo.Definition.GetFieldOrder().Count);
            Assert.Contains(Bicim("Metraj_Yenilendi", cfg.MetrajTabloAdi), ikinci.Lines);
            Assert.DoesNotContain(Bicim("Metraj_PaylasilanParametre", SharedParameters.GetParameterFilePath()), ikinci.Lines);
        }

        [Fact]
        public void Adi_tutan_lejant_silinir_tablo_secilen_paftaya_bir_kez_konur()
        {
            var (belge, cfg) = SivaliModel();
            // A legend already holds the schedule's name. MetrajTablosu deletes it and warns with
            // the count 1.
            View lejant = View.CreateLegend(belge, cfg.MetrajTabloAdi);
            ViewSheet pafta = ViewSheet.Create(belge, "A101", "Metraj");
            Estimate tahmin = SivaMetrajKomutu.Metraj(belge, cfg).Tahmin;

            // Two runs targeting the same sheet leave one placement. A third run without a sheet
            // lists the sheets that already show the schedule, named "number - name".
            var rapor = new MetrajTabloKomutu().MetrajTablosu(belge, cfg, tahmin, pafta);
            new MetrajTabloKomutu().MetrajTablosu(belge, cfg, tahmin, pafta);
            var ucuncu = new MetrajTabloKomutu().MetrajTablosu(belge, cfg, tahmin, null);

            Assert.False(lejant.IsValidObject);
            Assert.Contains(Bicim("Metraj_Uyari_LegendKaldirildi", cfg.MetrajTabloAdi, 1), rapor.Warnings);
            ViewSchedule tablo = Tablolar(belge).Single();
            Assert.Equal(cfg.MetrajTabloAdi, tablo.Name);
            Assert.Equal(new[] { pafta.Id }, ScheduleHelpers.GetSheetsForSchedule(belge, tablo).Select(p => p.Id));
            Assert.Contains(Bicim("Metraj_Yerlesti", "A101 - Metraj"), rapor.Lines);
            Assert.Contains(Bicim("Metraj_BuTabloPaftalarda", "A101 - Metraj"), ucuncu.Lines);
        }
    }
}
