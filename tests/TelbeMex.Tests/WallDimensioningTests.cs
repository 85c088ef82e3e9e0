/*
 * Exercises the wall dimensioning helpers: reading back keys written to plaster walls, choosing a
 * ceiling height from an ordered list of sources, sampling where a line lies inside a room, and
 * pairing opposite boundary segments. Most tests share Model, a 5 by 4 ft room enclosed by four
 * 0.5 ft walls whose axes sit 0.25 ft outside it, so the inner faces fall on the room edges.
 * Dikdortgen supplies rectangular outlines for ceilings and floors, and the expected values are
 * traced by hand from that geometry.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Config;
using WallDimensioning;
using Xunit;

namespace TelbeMex.Tests
{
    public class WallDimensioningTests
    {
        /// <summary>Kat 0'da 0,5 ft kalınlıkta dört duvarın çevrelediği 5 x 4 ft, 9 ft yüksek oda.</summary>
        private static (Document Belge, Level Kat, Wall[] Duvarlar, Room Oda) Model()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            var tip = WallType.Create(belge, "Duvar 15", 0.5);
            XYZ[] eksen = { new XYZ(-0.25, -0.25, 0), new XYZ(5.25, -0.25, 0), new XYZ(5.25, 4.25, 0), new XYZ(-0.25, 4.25, 0) };
            // Walls are created in the order bottom (y = 0), right (x = 5), top (y = 4), left (x =
            // 0); the key and pair tests look walls up by these indexes.
            Wall[] duvarlar = eksen.Select((p, i) => Wall.Create(belge, Line.CreateBound(p, eksen[(i + 1) % 4]), tip.Id, kat.Id, 10, 0, false, false)).ToArray();
            var oda = Room.Create(belge, kat.Id, 9, new XYZ(0, 0, 0), new XYZ(5, 0, 0), new XYZ(5, 4, 0), new XYZ(0, 4, 0));
            return (belge, kat, duvarlar, oda);
        }

        /// <summary>
        /// Builds one closed loop through the four corners in counter-clockwise order and wraps it
        /// in an array for the create calls below.
        /// </summary>
        private static CurveLoop[] Dikdortgen(double x0, double y0, double x1, double y1)
        {
            XYZ[] k = { new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) };
            var dongu = new CurveLoop();
            for (int i = 0; i < 4; i++)
                dongu.Append(Line.CreateBound(k[i], k[(i + 1) % 4]));
            return new[] { dongu };
        }

        [Fact]
        public void Duvar_anahtari_duvara_ve_mahal_adina_geri_okunur()
        {
            var (belge, kat, duvarlar, oda) = Model();
            oda.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set("101");
            oda.get_Parameter(BuiltInParameter.ROOM_NAME).Set("Salon");
            var sivaTipi = WallType.Create(belge, "SIVA 2", 0.07);
            Wall Siva(string anahtar)
            {
                // Both plaster walls share the same geometry, so only the written key tells them
                // apart.
                var siva = Wall.Create(belge, Line.CreateBound(new XYZ(0, 0.05, 0), new XYZ(5, 0.05, 0)), sivaTipi.Id, kat.Id, 9, 0, false, false);
                WallKeys.WriteWallKey(siva, anahtar);
                return siva;
            }

            // An interior key names the room and the host wall, so its label becomes the room
            // number and name; an exterior key names only the host wall and yields the façade
            // label.
            Wall ic = Siva(WallKeys.FormatWallKey("SIVA_AUTO", oda.Id.Value, "A", duvarlar[0].Id.Value));
            Wall dis = Siva(WallKeys.FormatExteriorKey("SIVA_AUTO", duvarlar[2].Id.Value, "B"));

            Assert.Same(duvarlar[0], WallKeys.FindWallFromKey(belge, ic));
            Assert.Same(duvarlar[2], WallKeys.FindWallFromKey(belge, dis));
            Assert.Equal("101 Salon", WallKeys.GetWallLocationLabel(belge, ic, "SIVA_AUTO"));
            Assert.Equal("(dış cephe)", WallKeys.GetWallLocationLabel(belge, dis, "SIVA_AUTO"));
        }

        [Fact]
        public void Tavan_kotu_siradaki_ilk_kaynaktan_yoksa_oda_ustunden_gelir()
        {
            var (belge, kat, _, oda) = Model();
            Ceiling.Create(belge, Dikdortgen(0, 0, 5, 4), kat.Id, 8.5, 0.1);
            var ustKat = Level.Create(belge, 10.5);
            Floor.Create(belge, Dikdortgen(-0.5, -0.5, 5.5, 4.5), FloorType.Create(belge, "Doseme 30", 1.0).Id, ustKat.Id);
            var bosOda = Room.Create(belge, kat.Id, 9, new XYZ(20, 0, 0), new XYZ(24, 0, 0), new XYZ(24, 3, 0), new XYZ(20, 3, 0));

            // With no priority list, the ceiling at 8.5 is chosen.
            Assert.Equal((8.5, TavanKotKaynagi.Ceiling), CeilingBuilder.FindCeilingHeight(belge, oda, "SIVA", null));
            // Listing Doseme first takes the floor above: the upper level at 10.5 minus the 1.0 ft
            // floor type gives 9.5.
            Assert.Equal((9.5, TavanKotKaynagi.Doseme), CeilingBuilder.FindCeilingHeight(belge, oda, "SIVA", new[] { TavanKotKaynagi.Doseme, TavanKotKaynagi.Ceiling }));
            // The empty room at x = 20 to 24 lies outside both the ceiling and floor outlines, so
            // both sources fail and the room's own top at 9 is used.
            Assert.Equal((9.0, TavanKotKaynagi.Bbox), CeilingBuilder.FindCeilingHeight(belge, bosOda, "SIVA", new[] { TavanKotKaynagi.Ceiling, TavanKotKaynagi.Doseme }));
        }

        [Fact]
        public void Girintili_odada_ic_araliklar_ve_inceltilmis_uclari()
        {
            var belge = new Document();
            var kat = Level.Create(belge, 0);
            // Üst kenarda x = 4,2 .. 5,8 arasında 2 ft derin girinti.
            var oda = Room.Create(belge, kat.Id, 9, new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 6, 0), new XYZ(5.8, 6, 0),
                new XYZ(5.8, 4, 0), new XYZ(4.2, 4, 0), new XYZ(4.2, 6, 0), new XYZ(0, 6, 0));

            // Samples run along y = 5, inside the notch depth, at z = 1 from x = 0.5 to 9.5 in 1
            // ft steps; 4.5 and 5.5 fall in the notch and split the result into two intervals.
            var araliklar = RoomSampling.SamplePredicateIntervals(RoomSampling.CreateRoomPointTest(oda), x => new XYZ(x, 5, 1), 0.5, 9.5, 1.0);

            // Örnekler 1 ft arayla; girintiye bakan uçlar 5 bölmeyle 1/32 ft içine iner, aralık uçları kalır.
            Assert.Equal(2, araliklar.Count);
            // The outer ends stay at the sampling limits because the room is inside there.
            Assert.Equal(0.5, araliklar[0].Start);
            // Five halvings of the 1 ft step between samples 3.5 and 4.5 narrow the edge to 1/32
            // ft, just inside the room before the notch at 4.2.
            Assert.InRange(araliklar[0].End, 4.2 - 1.0 / 32, 4.2);
            Assert.InRange(araliklar[1].Start, 5.8, 5.8 + 1.0 / 32);
            Assert.Equal(9.5, araliklar[1].End);
        }

        [Fact]
        public void Dikdortgen_odada_karsilikli_iki_duvar_cifti_ve_net_acikliklari()
        {
            var (belge, _, duvarlar, oda) = Model();
            var segmentler = RoomBoundaryReader.FilterSegments(RoomBoundaryReader.ReadRoomBoundaries(belge, oda).Item1);

            var ciftler = WallPairDimensioner.FindPairedSegments(segmentler, 0.1, 0.1)
                .ToDictionary(c => string.Join(",", new[] { c.First.Host.Id.Value, c.Second.Host.Id.Value }.OrderBy(v => v)));

            Assert.Equal(2, ciftler.Count);
            var kisa = ciftler[duvarlar[0].Id.Value + "," + duvarlar[2].Id.Value];
            var uzun = ciftler[duvarlar[1].Id.Value + "," + duvarlar[3].Id.Value];
            // The bottom and top walls face each other 4 ft apart and overlap along the full 5 ft;
            // the side walls mirror this with 5 and 4.
            Assert.Equal(4.0, kisa.Separation, 9);
            Assert.Equal(5.0, kisa.Width, 9);
            Assert.Equal(5.0, uzun.Separation, 9);
            Assert.Equal(4.0, uzun.Width, 9);
        }
    }
}
