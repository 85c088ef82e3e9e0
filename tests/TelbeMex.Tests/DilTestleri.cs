/*
 * Checks that Dil.S looks a key up in Turkish, English and Spanish, that Dil.F formats numbers
 * with the chosen language's culture (a decimal comma for tr and es, a point for en), and that an
 * unknown key comes back between exclamation marks.
 */
using TelbeMex.Core.Yerellestirme;
using Xunit;

namespace TelbeMex.Tests
{
    public class DilTestleri
    {
        [Fact]
        public void Uc_dilde_metin_ve_dilin_kulturuyle_bicim()
        {
            Assert.Equal("Kapat", Dil.S(DilKodu.Tr, "Ortak_Kapat"));
            Assert.Equal("Close", Dil.S(DilKodu.En, "Ortak_Kapat"));
            Assert.Equal("Cerrar", Dil.S(DilKodu.Es, "Ortak_Kapat"));

            Assert.Equal("Cihazlar: 1,5 / 2", Dil.F(DilKodu.Tr, "Lisans_CihazSayaci", 1.5, 2));
            Assert.Equal("Devices: 1.5 / 2", Dil.F(DilKodu.En, "Lisans_CihazSayaci", 1.5, 2));
            Assert.Equal("Dispositivos: 1,5 / 2", Dil.F(DilKodu.Es, "Lisans_CihazSayaci", 1.5, 2));

            Assert.Equal("!Olmayan_Anahtar!", Dil.S(DilKodu.Tr, "Olmayan_Anahtar"));
        }
    }
}
