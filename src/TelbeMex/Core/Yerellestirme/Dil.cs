/*
 * Resolves localized text from one embedded resource set per language and formats it with that
 * language's culture. A lookup goes S to Ham to Yonetici, which lazily creates one ResourceManager
 * per DilKodu and caches it under a lock. S falls back to English and then to a marked key, and F
 * formats the text it returns. C and CF use CsvDili, while the overloads without a language use
 * the active one set by Ayarla. OnbellegiBosalt releases and drops every cached manager, and the
 * next lookup builds them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TelbeMex.Core.Yerellestirme
{
    /// <summary>
    /// Yerelleştirme (i18n) — çalışma zamanı dil yöneticisi.
    ///
    /// Üç dil: Türkçe (tr), İngilizce (en), İspanyolca (es).
    ///
    /// Metinler .resx dosyalarındadır (Yerellestirme/Metin{Tr,En,Es}.resx) ve
    /// çalışma zamanında RESX'ten okunur. Parametreli metinler seçilen dilin
    /// KÜLTÜRÜ ile biçimlenir.
    ///
    /// `C/CF` → CSV dili, `S/F` → aktif dil.
    ///
    /// C# 7.3 uyumlu.
    /// </summary>
    public static class Dil
    {
        /// <summary>
        /// Prefix of the manifest resource base names; Yonetici appends the per-language suffix.
        /// </summary>
        private const string TemelAd = "TelbeMex.Core.Yerellestirme.";

        /// <summary>`C` ve `CF` metinlerinin okunduğu dil.</summary>
        public static DilKodu CsvDili
        {
            get;
            set;
        } = DilKodu.Tr;

        /// <summary>
        /// Filled lazily by Yonetici and cleared by OnbellegiBosalt; both access it only while
        /// holding _kilit.
        /// </summary>
        private static readonly Dictionary<DilKodu, ResourceManager> _yonetici = new Dictionary<DilKodu, ResourceManager>();
        private static readonly object _kilit = new object();
        /// <summary>
        /// Starts as English until Ayarla is called, for example by KullaniciTercihi.Yukle.
        /// </summary>
        private static DilKodu _aktif = DilKodu.En;

        public static DilKodu Aktif => _aktif;

        /// <summary>CSV dilindeki metin.</summary>
        public static string C(string anahtar) => S(CsvDili, anahtar);

        /// <summary>CSV dilinde parametreli metin; FormatException olursa biçimlenmemiş metin.</summary>
        public static string CF(string anahtar, params object[] args) => F(CsvDili, anahtar, args);

        /// <summary>Çalışma zamanı dil değişimi.</summary>
        public static void Ayarla(DilKodu k) => _aktif = k;

        /// <summary>Dil kodunun kültür adı.</summary>
        public static string KulturAdi(DilKodu k)
        {
            // Any value other than Tr or Es maps to en-US.
            switch (k)
            {
                case DilKodu.Tr: return "tr-TR";
                case DilKodu.Es: return "es-ES";
                default: return "en-US";
            }
        }

        /// <summary>Dilin kendi adı ("Türkçe" / "English" / "Español").</summary>
        public static string DilAdi(DilKodu k)
        {
            switch (k)
            {
                case DilKodu.Tr: return "Türkçe";
                case DilKodu.Es: return "Español";
                default: return "English";
            }
        }

        /// <summary>Seçili dil kültürü — bulunamazsa Invariant (her zaman var olan son çare).</summary>
        public static CultureInfo Bicim(DilKodu k)
        {
            try { return CultureInfo.GetCultureInfo(KulturAdi(k)); }
            catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
        }

        /// <summary>Aktif dil kültürü.</summary>
        public static CultureInfo Bicim() => Bicim(_aktif);

        /// <summary>Revit dilinden uygulama dili seçimi.</summary>
        public static DilKodu RevitDilindenSec(string revitDili)
        {
            // Matching is on prefixes of the trimmed lower-case name, so "Turkish", "tr-TR" and "
            // TR " all give Tr; null or blank input gives En.
            if (string.IsNullOrWhiteSpace(revitDili)) return DilKodu.En;
            string kucukAd = revitDili.Trim().ToLowerInvariant();
            if (kucukAd.StartsWith("turkish", StringComparison.Ordinal) || kucukAd.StartsWith("tr", StringComparison.Ordinal))
                return DilKodu.Tr;
            if (kucukAd.StartsWith("spanish", StringComparison.Ordinal) || kucukAd.StartsWith("es", StringComparison.Ordinal))
                return DilKodu.Es;
            return DilKodu.En; // Bilinmeyen/ tanımsız dil: İngilizce.
        }

        /// <summary>
        /// Culture names such as "es-ES" resolve by the same prefix rules, so the values Kaydet
        /// writes through KulturAdi read back to the same DilKodu.
        /// </summary>
        public static DilKodu KodCoz(string kulturAdi) => RevitDilindenSec(kulturAdi);

        private static ResourceManager Yonetici(DilKodu k)
        {
            lock (_kilit)
            {
                // The cache check and the insertion happen inside one lock, so concurrent requests
                // for the same language share a single manager.
                if (_yonetici.TryGetValue(k, out ResourceManager yonetici)) return yonetici;

                string ad;
                switch (k)
                {
                    case DilKodu.Tr: ad = TemelAd + "MetinTr"; break;
                    case DilKodu.Es: ad = TemelAd + "MetinEs"; break;
                    default: ad = TemelAd + "MetinEn"; break;
                }

                // Resources are looked up in the assembly that contains Dil.
                yonetici = new ResourceManager(ad, typeof(Dil).GetTypeInfo().Assembly);
                _yonetici[k] = yonetici;
                return yonetici;
            }
        }

        private static string Ham(DilKodu k, string anahtar)
        {
            try
            {
                // Passing the invariant culture reads the neutral resources of the chosen base
                // name rather than any culture-specific satellite.
                return Yonetici(k).GetString(anahtar, CultureInfo.InvariantCulture);
            }
            catch (MissingManifestResourceException)
            {
                // Any failure, including a missing resource set, yields null, which S treats like
                // a missing key.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A key that exists with an empty value counts as absent.
        /// </summary>
        public static bool Var(DilKodu k, string anahtar) => !string.IsNullOrEmpty(Ham(k, anahtar));

        public static string S(string anahtar) => S(_aktif, anahtar);

        /// <summary>
        /// Metni seçili dilde, bulunamazsa İngilizcede arar; ikisinde de yoksa
        /// "!anahtar!" döner, boş anahtar için boş metin.
        /// </summary>
        public static string S(DilKodu k, string anahtar)
        {
            // Lookup order is the requested language, then English (skipped when already English),
            // then "!key!". A key missing from both Es and En therefore returns "!key!".
            if (string.IsNullOrEmpty(anahtar)) return "";
            string val = Ham(k, anahtar);
            if (!string.IsNullOrEmpty(val)) return val;
            if (k != DilKodu.En)
            {
                val = Ham(DilKodu.En, anahtar);
                if (!string.IsNullOrEmpty(val)) return val;
            }
            return "!" + anahtar + "!";
        }

        public static string F(string anahtar, params object[] args) => F(_aktif, anahtar, args);

        public static string F(DilKodu k, string anahtar, params object[] args)
        {
            string val = S(k, anahtar);
            // Without arguments the text is returned as stored, so braces stay literal. With
            // arguments it is formatted by Bicim(k), e.g. tr-TR writes decimals with a comma, and
            // a format error returns the unformatted text.
            if (args == null || args.Length == 0) return val;
            try
            {
                return string.Format(Bicim(k), val, args);
            }
            catch (FormatException)
            {
                return val;
            }
        }

        public static IReadOnlyList<string> Anahtarlar(DilKodu k)
        {
            var list = new List<string>();
            try
            {
                // Any exception leaves the list empty or partly filled, and it is still sorted
                // ordinally before it is returned.
                var set = Yonetici(k).GetResourceSet(CultureInfo.InvariantCulture, true, true);
                if (set == null) return list;
                foreach (System.Collections.DictionaryEntry entry in set)
                {
                    if (entry.Key is string s) list.Add(s);
                }
            }
            catch (Exception)
            {
            }
            list.Sort(StringComparer.Ordinal);
            return list;
        }

        /// <summary>
        /// A new array is built on each read.
        /// </summary>
        public static IReadOnlyList<DilKodu> Diller => new[] { DilKodu.Tr, DilKodu.En, DilKodu.Es };

        /// <summary>Kaynak yöneticisi önbelleğini boşaltır.</summary>
        public static void OnbellegiBosalt()
        {
            // Release errors are swallowed per manager, so the loop reaches every manager and the
            // cache is then cleared.
            lock (_kilit)
            {
                foreach (var yonetici in _yonetici.Values)
                {
                    try { yonetici.ReleaseAllResources(); } catch (Exception) { }
                }
                _yonetici.Clear();
            }
        }
    }
}
