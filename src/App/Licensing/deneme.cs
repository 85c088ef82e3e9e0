/*
 * Keeps a trial record in a local and a roaming file, each encrypted for the current user with
 * DPAPI, and decides the trial state from it. LoadMergedRecord reads and merges both copies.
 * EvaluateTrial maps a record, the time, a day count and the running fingerprint to a state
 * without touching disk. CheckLicense chains these and writes back an advanced LastSeen.
 * TryStartTrial saves a fresh record only when the state is not yet started.
 */
using System;
using Estimating;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TelbeMex.Licensing;

namespace App.Licensing
{
    public sealed class TrialRecord
    {
        public string Fingerprint{get; set; } = "";
        public DateTimeOffset? Start{get; set; }
        public DateTimeOffset? LastSeen{get; set; }
        /// <summary>
        /// Dates go out as UTC round-trip "o" strings and nulls stay null; FromDictionary reads the
        /// same keys, so the names must match on both sides.
        /// </summary>
        public Dictionary<string, object?> ToDictionary()
        {
            return new Dictionary<string, object?>
            {
                ["baslangic"] = Start?.UtcDateTime.ToString("o", CultureInfo.InvariantCulture),
                ["sonGorulen"] = LastSeen?.UtcDateTime.ToString("o", CultureInfo.InvariantCulture),
                ["parmak"] = Fingerprint ?? "",
            };
        }
        public static TrialRecord FromDictionary(object? veri)
        {
            return new TrialRecord
            {
                Start = Tarih(Json.GetString(veri, "baslangic")),
                LastSeen = Tarih(Json.GetString(veri, "sonGorulen")),
                Fingerprint = Json.GetString(veri, "parmak", "") ?? "",
            };
        }
        /// <summary>
        /// Empty or unparseable text gives null instead of throwing; text without an offset is read
        /// as UTC.
        /// </summary>
        private static DateTimeOffset? Tarih(string? s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d))
                return d;
            return null;
        }
    }

    /// <summary>Deneme kaydını geçerli kullanıcı hesabına DPAPI ile şifreleyip diske yazar.</summary>
    public static class TrialStore
    {
        /// <summary>
        /// The same entropy must be used to protect and unprotect, otherwise ReadRecord fails and
        /// the copy counts as absent.
        /// </summary>
        private static readonly byte[] Entropi = Encoding.UTF8.GetBytes("TelbeMex/deneme/v1");
        private const string DosyaAdi = "trial.dat";
        private static string? kokDizin;
        public static string? GetBaseDirectory()
        {
            return kokDizin;
        }
        public static void SetBaseDirectory(string? dizin)
        {
            kokDizin = dizin;
        }
        /// <summary>
        /// With a base directory set, both stores move under it as separate subfolders; otherwise
        /// they sit under the user's local and roaming application data.
        /// </summary>
        public static string GetLocalDataDirectory()
        {
            if (GetBaseDirectory() is not null) return System.IO.Path.Combine(GetBaseDirectory(), "yerel");
            return System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelbeMex");
        }
        public static string GetRoamingDataDirectory()
        {
            if (GetBaseDirectory() is not null) return System.IO.Path.Combine(GetBaseDirectory(), "gezici");
            return System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelbeMex");
        }
        /// <summary>
        /// Local comes first, so LoadMergedRecord takes its fingerprint from the local copy when
        /// that one is readable.
        /// </summary>
        private static string[] GetRecordPaths()
        {
            return new[]
            {
                System.IO.Path.Combine(GetLocalDataDirectory(), DosyaAdi),
                System.IO.Path.Combine(GetRoamingDataDirectory(), DosyaAdi),
            };
        }
        /// <summary>İki depodakilerden iyimseri kazanır: en eski başlangıç, en yeni görülen, parmağı olan.</summary>
        public static TrialRecord? LoadMergedRecord()
        {
            // The first readable record is mutated and returned. Example: local start day 3 and
            // last seen day 5, roaming start day 1 and last seen day 4, merge to start day 1 and
            // last seen day 5.
            TrialRecord? en = null;
            foreach (var yol in GetRecordPaths())
            {
                var d = ReadRecord(yol);
                if (d is null) continue;
                if (en is null) { en = d; continue; }
                if (d.Start.HasValue && (!en.Start.HasValue || d.Start.Value < en.Start.Value)) en.Start = d.Start;
                if (d.LastSeen.HasValue && (!en.LastSeen.HasValue || d.LastSeen.Value > en.LastSeen.Value)) en.LastSeen = d.LastSeen;
                if (string.IsNullOrEmpty(en.Fingerprint)) en.Fingerprint = d.Fingerprint;
            }
            return en;
        }
        private static TrialRecord? ReadRecord(string yol)
        {
            try
            {
                // A missing file, a decryption failure or bad JSON all give null. Only the
                // exceptions are logged.
                if (!System.IO.File.Exists(yol)) return null;
                var sifreli = System.IO.File.ReadAllBytes(yol);
                var ham = ProtectedData.Unprotect(sifreli, Entropi, DataProtectionScope.CurrentUser);
                var veri = Json.Parse(Encoding.UTF8.GetString(ham));
                return TrialRecord.FromDictionary(veri);
            }
            catch (Exception e)
            {
                Logger.WriteError("DenemeDeposu.Oku", e);
                return null;
            }
        }
        public static bool SaveRecord(TrialRecord d)
        {
            if (d is null) return false;
            // Encrypted once; the same bytes go to both paths.
            var metin = Json.Serialize(d.ToDictionary())!;
            byte[] sifreli;
            try { sifreli = ProtectedData.Protect(Encoding.UTF8.GetBytes(metin), Entropi, DataProtectionScope.CurrentUser); }
            catch (Exception e) { Logger.WriteError("DenemeDeposu.Yaz/sifrele", e); return false; }
            // True when at least one copy was written; a failing path is logged and does not stop
            // the other.
            var yazildi = false;
            foreach (var yol in GetRecordPaths())
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(yol)!);
                    System.IO.File.WriteAllBytes(yol, sifreli);
                    yazildi = true;
                }
                catch (Exception e) { Logger.WriteError("DenemeDeposu.Yaz", e); }
            }
            return yazildi;
        }
        public static void DeleteRecords()
        {
            foreach (var yol in GetRecordPaths())
            {
                try { if (System.IO.File.Exists(yol)) System.IO.File.Delete(yol); }
                catch (Exception e) { Logger.WriteError("DenemeDeposu.Sil", e); }
            }
        }
    }

    public static class LicenseService
    {
        public static int GetTrialDays() => 0;
        public static bool IsPlatformSupported()
        {
            return LicenseConstants.IsTestMode();
        }
        /// <summary>Saf karar mantığı — diske dokunmaz, testlenebilir.</summary>
        public static DenemeDurumu EvaluateTrial(TrialRecord? d, DateTimeOffset simdi, int toplamGun,
            string calisanParmak, out int kalanGun)
        {
            // Checks run in a fixed order: disabled, no start, foreign fingerprint, clock rolled
            // back, start in the future, expired, running. kalanGun is set only in the running
            // case.
            kalanGun = 0;
            if (toplamGun <= 0) return DenemeDurumu.Kapali;
            if (d is null || d.Start is null) return DenemeDurumu.Baslamadi;
            // A mismatch counts only when both fingerprints are non-empty; an empty one on either
            // side skips this check.
            if (!string.IsNullOrEmpty(d.Fingerprint) && !string.IsNullOrEmpty(calisanParmak)
                && !string.Equals(d.Fingerprint, calisanParmak, StringComparison.Ordinal))
                return DenemeDurumu.Baslamadi;    // kayıt bu makineden değil → temiz başlangıç sayılır
            if (LicenseTimeRules.IsClockRolledBack(d.LastSeen, simdi)) return DenemeDurumu.Kurcalandi;
            // Forward offsets within gracePeriod are tolerated.
            if (d.Start.Value - LicenseTimeRules.gracePeriod > simdi) return DenemeDurumu.Kurcalandi;  // başlangıç şu andan ileride
            var bitis = d.Start.Value.AddDays(toplamGun);
            if (simdi >= bitis) return DenemeDurumu.Bitti;
            var kalan = bitis - simdi;
            // Example: a 14-day trial checked 10.2 days after start leaves 3.8 days, reported as
            // 4.
            kalanGun = (int)Math.Ceiling(kalan.TotalDays);
            if (kalanGun < 1) kalanGun = 1;
            return DenemeDurumu.Suruyor;
        }
        public static DenemeDurumu CheckLicense(out int kalanGun)
        {
            kalanGun = 0;
            if (!IsPlatformSupported()) return DenemeDurumu.Kapali;
            var d = TrialStore.LoadMergedRecord();
            var simdi = DateTimeOffset.UtcNow;
            var durum = EvaluateTrial(d, simdi, GetTrialDays(), DeviceFingerprint.ComputeFingerprint(), out kalanGun);
            // A tampered result is returned without writing, so the stored LastSeen is kept.
            // Otherwise the record is saved only if UpdateTrialTime changed LastSeen, so unchanged
            // checks skip disk.
            if (d is not null && d.Start is not null && durum != DenemeDurumu.Kurcalandi)
            {
                var eski = d.LastSeen;
                LicenseTimeRules.UpdateTrialTime(d, simdi);
                if (d.LastSeen != eski) TrialStore.SaveRecord(d);
            }
            return durum;
        }
        /// <summary>Deneme daha hiç başlatılmamışsa başlatır; true = bu çağrı başlattı.</summary>
        public static bool TryStartTrial()
        {
            if (!IsPlatformSupported()) return false;
            // An existing record for this machine blocks a restart. A record carrying another
            // fingerprint evaluates as not started and is replaced by a new one.
            if (CheckLicense(out _) != DenemeDurumu.Baslamadi) return false;
            var simdi = DateTimeOffset.UtcNow;
            var d = new TrialRecord { Start = simdi, LastSeen = simdi, Fingerprint = DeviceFingerprint.ComputeFingerprint() };
            var ok = TrialStore.SaveRecord(d);
            // Logs only on success; false means neither copy could be written.
            if (ok) Logger.AppendLine("Deneme başlatıldı: {0} gün", GetTrialDays());
            return ok;
        }
    }
}
