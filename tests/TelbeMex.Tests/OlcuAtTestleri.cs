/*
 * Tests OlcuAtKomutu.OlcuAt, which dimensions a plan view in the scope chosen by an int code. It
 * creates three kinds of dimensions told apart by type names from the config: interior net and
 * chain dimensions, building chains across the plan, and exterior facade chains with totals. It
 * returns a report with tables, lines and warnings, and returns null with a message in the out
 * parameter when the scope has no rooms to work on. A second run deletes the dimensions of the
 * first and creates them again, and the report states the counts renewed.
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
    /// <summary>Ölçülendirme komutunun kapsam sorusu ile rapor penceresi arasındaki işi (OlcuAt).</summary>
    public class OlcuAtTestleri
    {
        /// <summary>
        /// Scope codes passed to OlcuAt. The interior-only scope adds no facade dimensions, and the
        /// facade-only scope adds only exterior ones.
        /// </summary>
        private const int TumOdalar = 0, SeciliOdalar = 1, IcVeDis = 2, DisCepheler = 3;

        private sealed class Model
        {
            public Document Belge;
            public ViewPlan Plan;
            public Room[] Odalar;
            public Wall Guney, Dogu, Kuzey, Bati, Orta;
            public FamilyInstance Kolon;
        }

        /// <summary>
        /// 0,5 ft duvarlı 20 x 8 ft bir kat; x = 10..10,5 arasındaki orta duvar iki mahali ayırır. Orta duvara
        /// gömülü kolon (x 9,8..10,7, y 3..4) iki mahale de taşar. Mahaller: Salon x 0..10, Oda x 10,5..20.
        /// </summary>
        private static Model KurModel(bool odali = true)
        {
            var m = new Model { Belge = new Document() };
            var kat = Level.Create(m.Belge, 0);
            var tip = WallType.Create(m.Belge, "Duvar 15", 0.5);
            // The walls are 0.5 ft thick. The outer axes at −0.25, 20.25 and 8.25 put the inner
            // faces on 0..20 × 0..8, and the middle axis at 10.25 gives faces at 10 and 10.5.
            Wall Duvar(double x0, double y0, double x1, double y1) =>
                Wall.Create(m.Belge, Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y1, 0)), tip.Id, kat.Id, 10, 0, false, false);
            m.Guney = Duvar(-0.25, -0.25, 20.25, -0.25);
            m.Dogu = Duvar(20.25, -0.25, 20.25, 8.25);
            m.Kuzey = Duvar(20.25, 8.25, -0.25, 8.25);
            m.Bati = Duvar(-0.25, 8.25, -0.25, -0.25);
            m.Orta = Duvar(10.25, 0, 10.25, 8);
            m.Kolon = FamilyInstance.Create(m.Belge, BuiltInCategory.OST_Columns, kat.Id, new XYZ(9.8, 3, 0), new XYZ(10.7, 4, 10));
            // odali: false builds the same walls and column with no rooms, for the no-room error
            // and room-less facade paths.
            m.Odalar = !odali ? new Room[0] : new[]
            {
                Oda(m.Belge, kat, "Salon", 0, 10, 9.8),
                Oda(m.Belge, kat, "Oda", 20, 10.5, 10.7),
            };
            DimensionType.Create(m.Belge, "Doğrusal");
            m.Plan = ViewPlan.Create(m.Belge, kat);
            return m;
        }

        /// <summary>x = dis..ic arasında 8 ft derin mahal; ic kenarında kolonun girintisi (kolonYuzu'ne kadar).</summary>
        private static Room Oda(Document belge, Level kat, string ad, double dis, double ic, double kolonYuzu)
        {
            // The outline runs along x from dis to ic, with a notch between y 3 and 4 out to the
            // column face. For Salon the notch goes back to 9.8; for Oda, drawn from 20 down to
            // 10.5, it reaches 10.7.
            var oda = Room.Create(belge, kat.Id, 9, new XYZ(dis, 0, 0), new XYZ(ic, 0, 0), new XYZ(ic, 3, 0), new XYZ(kolonYuzu, 3, 0),
                new XYZ(kolonYuzu, 4, 0), new XYZ(ic, 4, 0), new XYZ(ic, 8, 0), new XYZ(dis, 8, 0));
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set(ad);
            return oda;
        }

        /// <summary>
        /// Dimensions in the plan whose type has the given name; each kind of dimension uses its
        /// own type name from the config.
        /// </summary>
        private static List<Dimension> Olculer(Model m, string tipAdi) =>
            new FilteredElementCollector(m.Belge, m.Plan.Id).OfClass(typeof(Dimension)).Cast<Dimension>()
                .Where(d => ElementHelpers.GetName(m.Belge.GetElement(d.GetTypeId())) == tipAdi).ToList();

        /// <summary>
        /// Only element ids are kept, so a chain that references two faces of the same column
        /// counts it once here.
        /// </summary>
        private static HashSet<long> Referanslar(Dimension olcu) =>
            new HashSet<long>(olcu.References.Cast<Reference>().Select(r => r.ElementId.Value));

        private static bool Ayni(Dimension olcu, params Element[] elemanlar) =>
            Referanslar(olcu).SetEquals(elemanlar.Select(e => e.Id.Value));

        /// <summary>
        /// Feet to centimetres with at most one decimal, in the culture Dil.Bicim returns, joined
        /// with " / " as in the report table.
        /// </summary>
        private static string Cm(params double[] ft) =>
            string.Join(" / ", ft.Select(f => UnitConverter.ToCentimeters(f).ToString("0.#", Dil.Bicim())));

        [Fact]
        public void Ic_ve_dis_olculer_atilir_ikinci_calisma_oncekileri_yeniler()
        {
            var m = KurModel();
            // Turns off dropping the net dimensions a building chain already covers, so every net
            // dimension is created.
            var cfg = new SivaAyarlari { IcOlcuNetMukerrerEle = false };

            var rapor = new OlcuAtKomutu().OlcuAt(m.Belge, m.Plan, IcVeDis, new List<Element>(), cfg, out string hata);

            Assert.Null(hata);
            var ic = Olculer(m, cfg.IcOlcuTipAdi);
            // Her mahalde karşılıklı iki duvar çifti için birer net ölçü, orta duvar boyunca kolonlu bir zincir.
            Assert.Equal(6, ic.Count);
            Assert.Equal(2, ic.Count(d => Ayni(d, m.Guney, m.Kuzey)));
            Assert.Single(ic, d => Ayni(d, m.Bati, m.Orta));
            Assert.Single(ic, d => Ayni(d, m.Orta, m.Dogu));
            // Per room, a chain from south wall to north wall through the column notch: 4
            // references, south, the column's y = 3 and y = 4 faces, and north.
            Assert.Equal(2, ic.Count(d => Ayni(d, m.Guney, m.Kolon, m.Kuzey) && d.References.Cast<Reference>().Count() == 4));
            var satirlar = rapor.Tables.Single(t => t.Title == Dil.S("Olcu_Tablo_IcMahal")).Rows;
            // Room sizes in the table: Salon 8 × 10 ft, Oda 8 × 9.5 ft (20 − 10.5).
            Assert.Equal(new[] { "Salon", "2", Cm(8, 10), "1" }, satirlar[0]);
            Assert.Equal(new[] { "Oda", "2", Cm(8, 9.5), "1" }, satirlar[1]);
            var bina = Olculer(m, cfg.BinaOlcuTipAdi);
            // Bina zinciri planı uçtan uca keser; orta eksendeki kolonun iki yüzünü de gösterir.
            Assert.Equal(3, bina.Count);
            Assert.Contains(bina, d => Referanslar(d).SetEquals(new[] { m.Guney.Id.Value, m.Kolon.Id.Value, m.Kuzey.Id.Value }));
            // Güney duvara bağlı zincir plan merkezinden uzağa, duvarın dış yüzünden çizgi ofseti kadar dışarı kayar.
            Assert.Contains(bina, d => System.Math.Abs(d.Curve.GetEndPoint(0).Y + 0.5 + UnitConverter.FromCentimeters(cfg.IcOlcuBinaCizgiOfsetCm)) < 1e-6);
            var dis = Olculer(m, cfg.DisOlcuTipAdi);
            // Dört cephenin her biri için zincir ve toplam ölçü.
            Assert.Equal(8, dis.Count);
            Assert.Equal(4, rapor.Tables.Single(t => t.Title == Dil.S("Olcu_Tablo_DisCephe")).Rows.Count);
            Assert.Empty(rapor.Warnings);

            var ikinci = new OlcuAtKomutu().OlcuAt(m.Belge, m.Plan, IcVeDis, new List<Element>(), cfg, out hata);

            // The dimensions from the first run are all deleted and replaced one for one.
            Assert.All(ic.Concat(bina).Concat(dis), d => Assert.False(d.IsValidObject));
            Assert.Equal(ic.Count, Olculer(m, cfg.IcOlcuTipAdi).Count);
            Assert.Equal(bina.Count, Olculer(m, cfg.BinaOlcuTipAdi).Count);
            Assert.Equal(dis.Count, Olculer(m, cfg.DisOlcuTipAdi).Count);
            Assert.Contains(Dil.F("Olcu_YenilenenIc", ic.Count), ikinci.Lines);
            Assert.Contains(Dil.F("Olcu_YenilenenBina", bina.Count), ikinci.Lines);
            Assert.Contains(Dil.F("Olcu_YenilenenDis", dis.Count), ikinci.Lines);
        }

        [Fact]
        public void Bina_zincirinin_kapsadigi_net_olcu_atilmaz_ve_sayilir()
        {
            var m = KurModel();
            var cfg = new SivaAyarlari();

            // Default config keeps dropping covered net dimensions; the two south–north net
            // dimensions go, and the report counts 2.
            var rapor = new OlcuAtKomutu().OlcuAt(m.Belge, m.Plan, TumOdalar, new List<Element>(), cfg, out _);

            // Batı dış duvarı boyunca bina zinciri 0..8 açıklığını gösterir: iki mahalin güney-kuzey net ölçüsü elenir.
            var ic = Olculer(m, cfg.IcOlcuTipAdi);
            Assert.DoesNotContain(ic, d => Ayni(d, m.Guney, m.Kuzey));
            Assert.Single(ic, d => Ayni(d, m.Bati, m.Orta));
            Assert.Single(ic, d => Ayni(d, m.Orta, m.Dogu));
            Assert.Contains(Dil.F("Olcu_ElenenNet", 2), rapor.Lines);
            // Yalnız iç kapsamda cephe ölçüsü atılmaz.
            Assert.Empty(Olculer(m, cfg.DisOlcuTipAdi));
        }

        [Fact]
        public void Secili_mahal_yoksa_hata_dis_cepheler_mahalsiz_olculur()
        {
            var m = KurModel();
            var komut = new OlcuAtKomutu();

            // Selected-rooms scope with only a wall selected returns null and asks for a room.
            Assert.Null(komut.OlcuAt(m.Belge, m.Plan, SeciliOdalar, new List<Element> { m.Orta }, new SivaAyarlari(), out string hata));
            Assert.Equal(Dil.S("Hata_OdaSecin"), hata);

            var bos = KurModel(odali: false);
            // Without rooms, the all-rooms scope fails before creating any dimension in the
            // document.
            Assert.Null(komut.OlcuAt(bos.Belge, bos.Plan, TumOdalar, new List<Element>(), new SivaAyarlari(), out hata));
            Assert.Equal(Dil.S("Hata_GorunumdeMahalYok"), hata);
            Assert.Empty(new FilteredElementCollector(bos.Belge).OfClass(typeof(Dimension)));

            var cfg = new SivaAyarlari();
            // The facade scope needs no rooms: 8 exterior dimensions, 4 facades × (chain + total),
            // and none of the other kinds.
            Assert.NotNull(komut.OlcuAt(bos.Belge, bos.Plan, DisCepheler, new List<Element>(), cfg, out hata));
            Assert.Equal(8, Olculer(bos, cfg.DisOlcuTipAdi).Count);
            Assert.Empty(Olculer(bos, cfg.IcOlcuTipAdi));
            Assert.Empty(Olculer(bos, cfg.BinaOlcuTipAdi));
        }
    }
}
