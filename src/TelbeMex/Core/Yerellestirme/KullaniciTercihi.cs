/*
 * Loads and saves the user's language and CSV region choice as a small JSON file and pushes the
 * language into Dil. Yukle sets automatic defaults from the host language string, overrides them
 * from the file when present, and ends by calling Dil.Ayarla. Kaydet updates the same properties
 * and Dil before it tries to write. EtkinCsv resolves DilIleAyni against Dil.Aktif, so it follows
 * whichever call last set the language. CsvAdi and CsvCoz are the write and read sides of the
 * region string.
 */
using System;
using System.IO;
using Estimating;

namespace TelbeMex.Core.Yerellestirme
{
    /// <summary>
    /// Kullanıcı tercihi — kalıcı dil/CSV ayarları. Dosya AppData\TelbeMex\kullanici.json
    ///
    /// İKİ AYRI EKSEN:
    /// - "Otomatik" dil = Revit dilini izle.
    /// - CSV bölgesi `DilIleAyni` ise aktif dile göre seçilir (TR→tr-TR, EN→en-US, ES→es-ES).
    ///
    /// C# 7.3 uyumlu.
    /// </summary>
    public static class KullaniciTercihi
    {
        /// <summary>
        /// Recomputed on each read under the per-user application data folder; both Yukle and
        /// Kaydet use it.
        /// </summary>
        public static string DosyaYolu => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "TelbeMex", "kullanici.json");

        /// <summary>
        /// Written as the Dil value while automatic selection is on, and also the CsvAdi result for
        /// DilIleAyni; reading compares it ignoring case.
        /// </summary>
        private const string DilOtomatik = "otomatik";

        /// <summary>Dil Revit dilinden otomatik mi seçiliyor.</summary>
        public static bool DilOtomatikMi { get; private set; } = true;

        public static DilKodu SeciliDil { get; private set; } = DilKodu.En;
        public static CsvBolgesi Csv { get; private set; } = CsvBolgesi.DilIleAyni;

        /// <summary>
        /// Kayıtlı tercihi uygula; dosya yoksa `revitDili` tabanlı otomatik seç.
        /// Dosya bozuk / okunamaz — otomatik seçime düş, tekrar yazmaz.
        /// </summary>
        public static void Yukle(string revitDili)
        {
            // Defaults are applied before reading, so a missing file, or a file lacking a key,
            // leaves the automatic values in place.
            DilKodu otomatik = Dil.RevitDilindenSec(revitDili);
            DilOtomatikMi = true;
            SeciliDil = otomatik;
            Csv = CsvBolgesi.DilIleAyni;
            try
            {
                if (File.Exists(DosyaYolu))
                {
                    string json = File.ReadAllText(DosyaYolu, System.Text.Encoding.UTF8);
                    var map = Json.ParseObject(json);
                    // A non-blank string other than "otomatik" switches to a fixed language, and
                    // non-string values are ignored. E.g. "es-ES" gives Es, while "OTOMATIK" stays
                    // automatic.
                    if (map.TryGetValue("Dil", out object dilDegeri) && dilDegeri is string dilAdi &&
                        !string.Equals(dilAdi, DilOtomatik, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(dilAdi))
                    {
                        DilOtomatikMi = false;
                        SeciliDil = Dil.KodCoz(dilAdi);
                    }
                    // CsvBolgesi is read independently, so a file may set one key and not the
                    // other.
                    if (map.TryGetValue("CsvBolgesi", out object csvDegeri) && csvDegeri is string bolgeAdi)
                    {
                        Csv = CsvCoz(bolgeAdi);
                    }
                }
            }
            catch (Exception)
            {
                // Any read or parse error resets all three properties, undoing a partial override
                // from the same file, and nothing is written back.
                DilOtomatikMi = true;
                SeciliDil = otomatik;
                Csv = CsvBolgesi.DilIleAyni;
            }
            // Runs on every path, so Dil's active language matches SeciliDil after loading.
            Dil.Ayarla(SeciliDil);
        }

        /// <summary>
        /// Seçimi BOM'suz UTF-8 olarak kaydet.
        /// </summary>
        public static void Kaydet(bool dilOtomatik, DilKodu dil, CsvBolgesi csv)
        {
            DilOtomatikMi = dilOtomatik;
            SeciliDil = dil;
            Csv = csv;
            // State and the active language change before the write, so a failed write still
            // affects the current session.
            Dil.Ayarla(dil);
            try
            {
                string dir = Path.GetDirectoryName(DosyaYolu);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var sb = new System.Text.StringBuilder();
                sb.Append("{\n");
                // The file holds two string keys, e.g. {"Dil": "tr-TR", "CsvBolgesi": "otomatik"};
                // each value comes from KulturAdi, CsvAdi or the automatic literal.
                sb.Append("  \"Dil\": \"").Append(dilOtomatik ? DilOtomatik : Dil.KulturAdi(dil)).Append("\",\n");
                sb.Append("  \"CsvBolgesi\": \"").Append(CsvAdi(csv)).Append("\"\n");
                sb.Append("}\n");
                File.WriteAllText(DosyaYolu, sb.ToString(), new System.Text.UTF8Encoding(false));
            }
            catch (Exception)
            {
                // Dil oturum için zaten ayarlandı; yazma başarısızlığı panel çalışmasını bozmamalı.
            }
        }

        /// <summary>Etkin CSV bölgesi: `DilIleAyni` ise aktif dile göre, değilse seçilen bölge.</summary>
        public static CsvBolgesi EtkinCsv
        {
            get
            {
                // Under DilIleAyni, an active language of En, or of any value other than Tr and
                // Es, gives En.
                if (Csv != CsvBolgesi.DilIleAyni) return Csv;
                switch (Dil.Aktif)
                {
                    case DilKodu.Tr: return CsvBolgesi.Tr;
                    case DilKodu.Es: return CsvBolgesi.Es;
                    default: return CsvBolgesi.En;
                }
            }
        }

        public static string CsvAdi(CsvBolgesi bolge)
        {
            switch (bolge)
            {
                case CsvBolgesi.Tr: return "tr-TR";
                case CsvBolgesi.En: return "en-US";
                case CsvBolgesi.Es: return "es-ES";
                // DilIleAyni and any other value are written as "otomatik", which CsvCoz reads
                // back as DilIleAyni because it matches no prefix.
                default: return DilOtomatik;
            }
        }

        public static CsvBolgesi CsvCoz(string ad)
        {
            if (string.IsNullOrWhiteSpace(ad)) return CsvBolgesi.DilIleAyni;
            string kucukAd = ad.Trim().ToLowerInvariant();
            // Prefix match on the trimmed lower-case name: "tr-TR" gives Tr and "EN-us" gives En,
            // while blank or unknown names give DilIleAyni.
            if (kucukAd.StartsWith("tr", StringComparison.Ordinal)) return CsvBolgesi.Tr;
            if (kucukAd.StartsWith("es", StringComparison.Ordinal)) return CsvBolgesi.Es;
            if (kucukAd.StartsWith("en", StringComparison.Ordinal)) return CsvBolgesi.En;
            return CsvBolgesi.DilIleAyni;
        }
    }
}
