/*
 * Tests the trial rules of LicenseService.EvaluateTrial against a constant instant, plus the
 * LicenseClient.Validate paths that end before any network request. EvaluateTrial gets the record,
 * the current time, the trial length in days and this device's fingerprint. It returns a
 * DenemeDurumu and puts the days left in an out parameter.
 */
using System;
using App.Licensing;
using TelbeMex.Licensing;
using Xunit;

namespace TelbeMex.Tests
{
    public class LisansTestleri
    {
        /// <summary>
        /// A constant "now" keeps the day arithmetic the same on every run.
        /// </summary>
        private static readonly DateTimeOffset Simdi = new DateTimeOffset(2026, 6, 10, 12, 0, 0, TimeSpan.Zero);

        [Fact]
        public void Deneme_kurallari()
        {
            // Trial started 2.9 days before now, last seen an hour before, on device "A".
            var kayit = new TrialRecord { Start = Simdi.AddDays(-2.9), LastSeen = Simdi.AddHours(-1), Fingerprint = "A" };
            // A trial length of 0 days turns the trial off whatever the record holds.
            Assert.Equal(DenemeDurumu.Kapali, LicenseService.EvaluateTrial(kayit, Simdi, 0, "A", out _));
            // A null record and a record from another device ("B") are both treated as a trial
            // that has not started.
            Assert.Equal(DenemeDurumu.Baslamadi, LicenseService.EvaluateTrial(null, Simdi, 14, "A", out _));
            Assert.Equal(DenemeDurumu.Baslamadi, LicenseService.EvaluateTrial(kayit, Simdi, 14, "B", out _));

            // With 14 days: 14 − 2.9 = 11.1 days are left, and the out parameter reports whole
            // days.
            Assert.Equal(DenemeDurumu.Suruyor, LicenseService.EvaluateTrial(kayit, Simdi, 14, "A", out int kalan));
            Assert.Equal(12, kalan);   // 11,1 gün yukarı yuvarlanır

            // A 2-day trial is over once 2.9 days have passed.
            Assert.Equal(DenemeDurumu.Bitti, LicenseService.EvaluateTrial(kayit, Simdi, 2, "A", out _));

            // LastSeen lies one day after now, which EvaluateTrial reads as a clock turned back.
            var geriSaat = new TrialRecord { Start = Simdi.AddDays(-1), LastSeen = Simdi.AddDays(1), Fingerprint = "A" };
            Assert.Equal(DenemeDurumu.Kurcalandi, LicenseService.EvaluateTrial(geriSaat, Simdi, 14, "A", out _));
        }

        [Fact]
        public async System.Threading.Tasks.Task Dogrulama_kayitli_lisans_yoksa_aktifsiz_baska_cihazinsa_reddedilir()
        {
            // Sunucuya hiç gidilmeyen yollar; adres yine de bu makinedir.
            var istemci = new LicenseClient(null, "http://127.0.0.1:9/v1/licenses/");
            // With no stored record, Validate answers Aktifsiz without contacting the server.
            LicenseStorage.Delete();
            Assert.Equal(LicenseStatus.Aktifsiz, (await istemci.Validate()).Status);

            // A record that is valid and freshly validated but carries another device's
            // fingerprint is refused as BaskaCihaz before any request.
            var lisans = new LicenseState();
            lisans.SetLicenseKey("ANAHTAR-1234-5678");
            lisans.SetDeviceFingerprint("baska-cihazin-parmak-izi");
            lisans.SetIsValid(true);
            lisans.SetLastValidatedAt(DateTimeOffset.UtcNow);
            Assert.True(LicenseStorage.Save(lisans));

            var sonuc = await istemci.Validate();
            Assert.Equal(LicenseStatus.BaskaCihaz, sonuc.Status);
            Assert.False(sonuc.IsUsable);
            // LicenseStorage is shared with the other license tests, so the record is removed
            // before the test ends.
            LicenseStorage.Delete();
        }
    }
}
