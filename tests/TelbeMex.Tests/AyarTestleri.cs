/*
 * Tests that plastering settings and the language preference survive a save and reload: Save
 * writes only values that differ from a new SivaAyarlari, out-of-range, unknown or unparsable
 * entries leave defaults, and a corrupt preference file falls back to the Revit language. All
 * tests use the same settings and preference files, so several delete them and call ResetCache at
 * the end.
 */
using System.IO;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using Xunit;

namespace TelbeMex.Tests
{
    public class AyarTestleri
    {
        [Fact]
        public void Kaydedilen_ayar_geri_okunur_ve_yalniz_degisenler_yazilir()
        {
            var ayarlar = new SivaAyarlari { SivaKalinlikCm = 3.5, OlcumKurali = OlcumKurali.Nrm2 };
            ayarlar.TavanKotSirasi = new[] { TavanKotKaynagi.Doseme, TavanKotKaynagi.Ceiling };
            Assert.True(SettingsStore.Save(ayarlar));

            // DuvarTipAdi and TavanUret keep their defaults, so their names must be absent; the
            // enum is written by its name.
            string json = File.ReadAllText(SettingsStore.SettingsFilePath);
            Assert.Contains("\"SivaKalinlikCm\"", json);
            Assert.Contains("\"Nrm2\"", json);
            Assert.DoesNotContain("DuvarTipAdi", json);
            Assert.DoesNotContain("TavanUret", json);

            SettingsStore.ResetCache();
            var okunan = SettingsStore.Load();
            Assert.Equal(3.5, okunan.SivaKalinlikCm);
            Assert.Equal(OlcumKurali.Nrm2, okunan.OlcumKurali);
            Assert.Equal(new[] { TavanKotKaynagi.Doseme, TavanKotKaynagi.Ceiling }, okunan.TavanKotSirasi);
            Assert.Equal(new SivaAyarlari().DuvarTipAdi, okunan.DuvarTipAdi);
        }

        [Fact]
        public void Gecersiz_degerler_varsayilani_birakir()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsStore.SettingsFilePath));
            File.WriteAllText(SettingsStore.SettingsFilePath,
                "{ \"SivaKalinlikCm\": 99, \"Bilinmeyen\": 1, \"OlcumKurali\": \"Yok\", \"TavanKalinlikCm\": 4 }");
            SettingsStore.ResetCache();
            var okunan = SettingsStore.Load();
            var varsayilan = new SivaAyarlari();
            // 99 is out of range and "Yok" names no OlcumKurali, so both keep their defaults,
            // while the unknown key is ignored and the valid 4 still loads.
            Assert.Equal(varsayilan.SivaKalinlikCm, okunan.SivaKalinlikCm);
            Assert.Equal(varsayilan.OlcumKurali, okunan.OlcumKurali);
            Assert.Equal(4.0, okunan.TavanKalinlikCm);
            File.Delete(SettingsStore.SettingsFilePath);
            SettingsStore.ResetCache();
        }

        [Fact]
        public void Dil_tercihi_kaydedilip_okunur_bozuk_dosyada_Revit_dili_kullanilir()
        {
            KullaniciTercihi.Kaydet(false, DilKodu.Es, CsvBolgesi.Tr);
            // A saved non-automatic choice wins over the Revit language passed to Yukle and also
            // becomes Dil.Aktif.
            KullaniciTercihi.Yukle("English");
            Assert.False(KullaniciTercihi.DilOtomatikMi);
            Assert.Equal(DilKodu.Es, KullaniciTercihi.SeciliDil);
            Assert.Equal(CsvBolgesi.Tr, KullaniciTercihi.Csv);
            Assert.Equal(DilKodu.Es, Dil.Aktif);

            // Invalid JSON resets the preference to automatic: the language follows "Turkish" and
            // the CSV region follows the language.
            File.WriteAllText(KullaniciTercihi.DosyaYolu, "{ bozuk");
            KullaniciTercihi.Yukle("Turkish");
            Assert.True(KullaniciTercihi.DilOtomatikMi);
            Assert.Equal(DilKodu.Tr, KullaniciTercihi.SeciliDil);
            Assert.Equal(CsvBolgesi.DilIleAyni, KullaniciTercihi.Csv);
            File.Delete(KullaniciTercihi.DosyaYolu);
        }

        [Fact]
        public void Ayar_penceresi_aralik_disi_degeri_kaydetmez()
        {
            var ayarlar = new SivaAyarlari { SivaKalinlikCm = 3 };
            Assert.True(SettingsStore.Save(ayarlar));
            var okunan = SettingsStore.Load();
            // 50 is outside the range for SivaKalinlikCm, so WriteValue returns false and leaves 3
            // in place, which the later save and reload confirm.
            Assert.False(SettingCatalog.WriteValue(okunan, SettingCatalog.FindByName("SivaKalinlikCm"), 50.0));
            Assert.True(SettingsStore.Save(okunan));
            SettingsStore.ResetCache();
            Assert.Equal(3.0, SettingsStore.Load().SivaKalinlikCm);
            File.Delete(SettingsStore.SettingsFilePath);
            SettingsStore.ResetCache();
        }
    }
}
