/*
 * Checks what LicenseManager and FeatureGate report when the license server rejects every request
 * or cannot be reached, counting how many requests actually reach the server. xUnit builds a new
 * instance for each test, so the constructor and Dispose run around every test. The constructor
 * clears the stored license and points LicenseManager's static client at this instance's server.
 * LicenseStorage and LicenseManager are static and shared, so a test that swaps the client or
 * saves a record affects every later call until the next constructor resets them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using App.Licensing;
using Stubs.LicenseServer;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing;
using TelbeMex.Licensing.Yerel;
using Xunit;

namespace TelbeMex.Tests
{
    /// <summary>Lisans penceresinin ve komut kapısının LicenseManager üzerinden gördükleri.</summary>
    public class LisansSunucusuTestleri : IDisposable
    {
        /// <summary>
        /// Local server whose answers the manager treats as refusals; its Requests counter shows
        /// whether a path reached the network or stopped before it.
        /// </summary>
        private readonly RefusingLicenseServer sunucu = new RefusingLicenseServer();

        /// <summary>
        /// Starts each test with no stored license, so records from earlier tests cannot leak in.
        /// SetClient replaces the client on the static manager for all later calls in this test.
        /// </summary>
        public LisansSunucusuTestleri()
        {
            LicenseStorage.Delete();
            LicenseManager.SetClient(new LicenseClient(null, sunucu.BaseUrl));
        }

        public void Dispose()
        {
            // Removes any record the test saved before the server goes away, so the next test
            // starts clean.
            LicenseStorage.Delete();
            sunucu.Dispose();
        }

        /// <summary>
        /// Saves a record marked valid with this machine's own fingerprint, so the device check
        /// passes and only the server answer and the two timestamps decide the outcome. A last-seen
        /// time in the future makes the clock look as if it was turned back. Asserting on Save
        /// makes the test fail here if storage cannot be written.
        /// </summary>
        private static void LisansKaydet(DateTimeOffset sonDogrulama, DateTimeOffset sonGorulen)
        {
            var lisans = new LicenseState();
            lisans.SetLicenseKey("ABCD-1234-EFGH-5678");
            lisans.SetInstanceId("ornek-1");
            lisans.SetDeviceFingerprint(DeviceFingerprint.ComputeFingerprint());
            lisans.SetLastValidatedAt(sonDogrulama);
            lisans.SetLastSeenAt(sonGorulen);
            lisans.SetIsValid(true);
            Assert.True(LicenseStorage.Save(lisans));
        }

        /// <summary>Kimsenin dinlemediği bir yerel adres: sunucuya ulaşılamaz.</summary>
        private static string KapaliAdres()
        {
            // Port 0 lets the OS pick a free loopback port. Stopping the listener right away
            // leaves that port with no listener, so requests to the returned URL fail to connect
            // and the manager takes its offline path.
            var dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            int port = ((IPEndPoint)dinleyici.LocalEndpoint).Port;
            dinleyici.Stop();
            return "http://127.0.0.1:" + port + "/v1/licenses/";
        }

        [Fact]
        public void Etkinlestirme_reddedilir_bos_anahtar_gonderilmez()
        {
            // A well-formed key sent to the refusing server comes back as Gecersiz with the
            // localized not-accepted message. Nothing is saved, and exactly one request is made.
            var sonuc = LicenseManager.Activate("ABCD-1234-EFGH-5678");
            Assert.Equal(LicenseStatus.Gecersiz, sonuc.Status);
            Assert.Equal(Dil.S("Lisans_AnahtarKabulEdilmedi"), sonuc.Message);
            Assert.Null(LicenseStorage.Load());
            Assert.Equal(1, sunucu.Requests);

            // A key of only spaces is turned down as Aktifsiz before any request. The counter
            // stays at 1.
            Assert.Equal(LicenseStatus.Aktifsiz, LicenseManager.Activate("   ").Status);
            Assert.Equal(1, sunucu.Requests);
        }

        [Fact]
        public void Reddedilen_kayitli_lisans_kullanilamaz_ve_gecersiz_kaydedilir()
        {
            // A record validated a day ago is checked again with the server. The refusal makes it
            // unusable, and the stored record is rewritten with IsValid false.
            LisansKaydet(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddHours(-1));
            var sonuc = LicenseManager.GetStatus();
            Assert.False(sonuc.IsUsable);
            Assert.Equal(LicenseStatus.Gecersiz, sonuc.Status);
            Assert.False(LicenseStorage.Load().GetIsValid());
        }

        [Fact]
        public void Cevrimdisi_pay_suresi_ve_saat_kurcalama()
        {
            // Unreachable server: validated 3 days ago leaves 4 offline days (3 + 4 = 7). A record
            // validated 8 days ago is past that window.
            LicenseManager.SetClient(new LicenseClient(null, KapaliAdres()));
            LisansKaydet(DateTimeOffset.UtcNow.AddDays(-3), DateTimeOffset.UtcNow.AddHours(-1));
            var sonuc = LicenseManager.GetStatus();
            Assert.Equal(LicenseStatus.CevrimdisiPay, sonuc.Status);
            Assert.True(sonuc.IsUsable);
            Assert.Equal(4, sonuc.RemainingOfflineDays);

            // Drops the manager's cached result before the next record is saved and evaluated.
            LicenseManager.ClearCache();
            LisansKaydet(DateTimeOffset.UtcNow.AddDays(-8), DateTimeOffset.UtcNow.AddHours(-1));
            Assert.Equal(LicenseStatus.CevrimdisiPaySuresiDoldu, LicenseManager.GetStatus().Status);

            // Validated a day ago, but last seen 2 days ahead of now, so the clock appears to have
            // moved back: SaatKurcalandi.
            LisansKaydet(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(2));
            Assert.Equal(LicenseStatus.SaatKurcalandi, LicenseManager.GetStatus().Status);
        }

        [Fact]
        public void Cihaz_cikarma_sunucu_reddetse_de_kaydi_siler()
        {
            // Deactivate deletes the local record even though the server refuses the one request
            // it receives.
            LisansKaydet(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);
            LicenseManager.Deactivate();
            Assert.Equal(1, sunucu.Requests);
            Assert.Null(LicenseStorage.Load());
        }

        [Fact]
        public void Komut_kapisi_lisanssiz_ve_reddedilen_lisansla_kapali()
        {
            // No license and no trial given, so the command gate is closed.
            Assert.False(FeatureGate.DenemeVerildi());
            Assert.False(FeatureGate.KomutIzni().IsUsable);

            // The cache is cleared so the gate evaluates the saved record. That sends one request,
            // the refusal closes the gate, and the counter ends at 1.
            LisansKaydet(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddHours(-1));
            LicenseManager.ClearCache();
            Assert.False(FeatureGate.KomutIzni().IsUsable);
            Assert.Equal(1, sunucu.Requests);
        }
    }
}
