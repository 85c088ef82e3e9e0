/*
 * Builds a per-machine identifier. It joins a fixed label and several environment values with '|',
 * hashes the text with SHA-256 and keeps the first 32 hex characters. The result is cached in a
 * static field after the first call. GetAppFolderName prefixes the first 12 of those characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace App.Licensing
{
    /// <summary>Makineye özel, değişmez "cihaz parmak izi".</summary>
    public static class DeviceFingerprint
    {
        private const string Nitelik = "TelbeMex/cihaz/v1";
        /// <summary>
        /// Null until the first computation; afterwards every call returns this value even if the
        /// environment changes.
        /// </summary>
        private static string onbellek;
        public static string ComputeFingerprint()
        {
            if (onbellek != null) return onbellek;
            var sb = new StringBuilder();
            sb.Append(Nitelik).Append('|');
            sb.Append(Sor(() => Environment.MachineName)).Append('|');
            sb.Append(Sor(() => Environment.UserName)).Append('|');
            sb.Append(Sor(() => Environment.OSVersion.Platform.ToString())).Append('|');
            sb.Append(Sor(() => Environment.ProcessorCount.ToString())).Append('|');
            sb.Append(Sor(() => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)));
            using (var sha = SHA256.Create())
            {
                var bayt = sha.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                var hex = new StringBuilder(64);
                foreach (var b in bayt) hex.Append(b.ToString("x2"));
                // Keeps 32 of the 64 hex characters (the first 16 hash bytes), enough for the 12
                // taken by GetAppFolderName.
                onbellek = hex.ToString(0, 32);
            }
            return onbellek;
        }
        /// <summary>"TelbeMex-" + hash'ın ilk 12 hex'i.</summary>
        public static string GetAppFolderName() => "TelbeMex-" + ComputeFingerprint().Substring(0, 12);

        /// <summary>
        /// Turns a throwing or null read into an empty field, so one unavailable value still yields
        /// a hash.
        /// </summary>
        private static string Sor(Func<string> f)
        {
            try { return f() ?? ""; }
            catch { return ""; }
        }
    }
}
