/*
 * Holds every user-editable plaster and dimension setting as a mutable object with defaults.
 * SettingCatalog reads and writes these properties by their exact names through reflection, and
 * MeasurementRule.FromSettings reads OlcumKurali and the Serbest values. The instance also
 * resolves item numbers and names: the user's override dictionaries come first, then the language
 * pack for five known keys, then a localized category name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Estimating;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.Core.Config
{
    /// <summary>
    /// TelbeMex'un kullanıcı tanımlanabilir (User-Defined) özelliklerini yönetir.
    /// </summary>
    public sealed class SivaAyarlari
    {
        /// <summary>
        /// Ayarların hangi eklenti sürümü ile kaydedildiğini tutar.
        /// </summary>
        public string Surum { get; set; } = VarsayilanSurum();

        /// <summary>
        /// Within the catalog's 0.5..10 range. WriteValue refuses values outside it, but a direct
        /// assignment here is not checked.
        /// </summary>
        public double SivaKalinlikCm { get; set; } = 2.0;

        /// <summary>
        /// The default type names equal the keys of PozNolari and PozAdlari and the cases in
        /// DilPaketiPozAdi, so a renamed type no longer matches those defaults.
        /// </summary>
        public string DuvarTipAdi { get; set; } = "SIVA_IC_2cm";
        public string TipOnEki { get; set; } = "SIVA";
        public string Marker { get; set; } = "SIVA_AUTO";
        public string MalzemeAdi { get; set; } = "Sıva - Kireç/Çimento";
        public double KirisKalinlikCm { get; set; } = 2.0;
        /// <summary>
        /// Kiriş yan sıvası tip sembolünün adı.
        /// </summary>
        public string KirisTipAdi { get; set; } = "SIVA_KIRIS_2cm";
        /// <summary>
        /// Kiriş alt sıvası tip sembolünün adı.
        /// </summary>
        public string KirisAltTipAdi { get; set; } = "SIVA_KIRISALTI_2cm";
        public bool TavanUret { get; set; } = true;

        /// <summary>
        /// Tavan sıvası kalınlığı.
        /// </summary>
        public double TavanKalinlikCm { get; set; } = 2.0;
        /// <summary>
        /// Tavan sıvası tip sembolünün adı.
        /// </summary>
        public string TavanTipAdi { get; set; } = "SIVA_TAVAN_2cm";
        public double TavanBindirmeCm { get; set; } = 1.2;
        /// <summary>
        /// Tavan kotlarının hangi kaynaktan okunacağı.
        /// </summary>
        public TavanKotKaynagi[] TavanKotSirasi { get; set; } =
        {
            TavanKotKaynagi.Ceiling,
            TavanKotKaynagi.Doseme,
            TavanKotKaynagi.Duvar,
            TavanKotKaynagi.Kat,
            TavanKotKaynagi.Bbox,
        };
        public bool TavanAltindaKes { get; set; } = true;
        /// <summary>
        /// Dış cephe sıva kalınlığı.
        /// </summary>
        public double DisKalinlikCm { get; set; } = 3.0;
        /// <summary>
        /// Dış cephe sıvasında hangi tip kullanılacak.
        /// </summary>
        public string DisTipAdi { get; set; } = "SIVA_DIS_3cm";
        /// <summary>
        /// Dış cephe sıvasında hangi malzeme kullanılacak.
        /// </summary>
        public string DisMalzemeAdi { get; set; } = "Sıva - Dış Cephe";
        public bool DisKolonSivasi { get; set; } = true;
        public bool SoveDahil { get; set; } = true;
        /// <summary>
        /// Bol is the default. TersPaylasim gives the other mode.
        /// </summary>
        public SovePaylasimi SovePaylasim { get; set; } = SovePaylasimi.Bol;
        /// <summary>
        /// With the free rule, this zero default and the zero partial ratio make HasNoAreaLimits
        /// true.
        /// </summary>
        public double SerbestEsikM2 { get; set; } = 0.0;
        public bool SerbestKenardakiDusulur { get; set; } = true;
        /// <summary>Anahtar adıyla girilen poz numarası.</summary>
        public Dictionary<string, string> PozNolari { get; set; } = new Dictionary<string, string>
        {
            {"SIVA_IC_2cm", ""}, {"SIVA_DIS_3cm", ""}, {"SIVA_KIRIS_2cm", ""},
            {"SIVA_KIRISALTI_2cm", ""}, {"SIVA_TAVAN_2cm", ""}
        };
        /// <summary>Anahtar adıyla poz adını el ile verme (boşsa dil paketi).</summary>
        public Dictionary<string, string> PozAdlari { get; set; } = new Dictionary<string, string>
        {
            {"SIVA_IC_2cm", ""}, {"SIVA_DIS_3cm", ""}, {"SIVA_KIRIS_2cm", ""},
            {"SIVA_KIRISALTI_2cm", ""}, {"SIVA_TAVAN_2cm", ""}
        };
        /// <summary>Metraj CSV tablosunun adı.</summary>
        public string MetrajTabloAdi { get; set; } = "SIVA METRAJI";
        public string IcOlcuTipAdi { get; set; } = "OLCU_IC_AUTO";
        public string DisOlcuTipAdi { get; set; } = "OLCU_DIS_AUTO";
        public string BinaOlcuTipAdi { get; set; } = "OLCU_BINA_AUTO";
        public bool IcOlcuBinaZincir { get; set; } = true;
        public double IcOlcuBinaAyirmaCm { get; set; } = 80.0;
        public double IcOlcuBinaKaydirmaCm { get; set; } = 25.0;
        public int IcOlcuBinaKaydirmaAdet { get; set; } = 3;
        public double IcOlcuBinaMinDuvarM { get; set; } = 1.5;
        public double IcOlcuBinaKesitKotuCm { get; set; } = 120.0;
        public int IcOlcuBinaMinReferans { get; set; } = 4;
        public double IcOlcuBinaMinKapsam { get; set; } = 0.6;

        public double IcOlcuBinaAltkumeTolCm { get; set; } = 0.5;
        public bool IcOlcuNetMukerrerEle { get; set; } = true;
        public double IcOlcuNetMukerrerTolCm { get; set; } = 1.0;
        public double IcOlcuBinaCizgiOfsetCm { get; set; } = 35.0;
        public double IcOlcuMinOrtusmeCm { get; set; } = 30.0;
        public double IcOlcuMinAciklikCm { get; set; } = 50.0;

        public double IcOlcuNetOfsetCm
        {
            get;
            set;
        } = 25.0;
        public bool IcOlcuZincir { get; set; } = true;
        public double IcOlcuZincirOfsetCm { get; set; } = 65.0;
        public double IcOlcuZincirTekillestirmeCm { get; set; } = 2.0;
        public bool IcOlcuKolon { get; set; } = true;
        public double IcOlcuKolonBantCm { get; set; } = 8.0;
        public double DisOlcuZincirOfsetCm { get; set; } = 60.0;
        public double DisOlcuToplamOfsetCm { get; set; } = 140.0;
        public double MinSegmentCm { get; set; } = 5;
        public double VarsayilanYukseklikCm { get; set; } = 260.0;
        public SivaAyarlari()
        {
        }

        /// <summary>
        /// Uses the informational version if present, and otherwise the assembly version. Text from
        /// the first "+" onward is cut, so "X+Y" becomes "X (native)". A "+" at position 0 is kept.
        /// An empty result or any exception gives "? (native)".
        /// </summary>
        private static string VarsayilanSurum()
        {
            try
            {
                AssemblyInformationalVersionAttribute surumOzelligi = typeof(SivaAyarlari).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                string surum = surumOzelligi?.InformationalVersion;
                if (string.IsNullOrWhiteSpace(surum))
                {
                    surum = typeof(SivaAyarlari).Assembly.GetName().Version?.ToString();
                }
                int artiKonumu = surum?.IndexOf('+') ?? (-1);
                if (artiKonumu > 0)
                {
                    surum = surum.Substring(0, artiKonumu);
                }
                return (!string.IsNullOrWhiteSpace(surum)) ? (surum + " (native)") : "? (native)";
            }
            catch
            {
                return "? (native)";
            }
        }

        /// <summary>
        /// Properties without an initializer start at false, 0 or 0.0. SerbestKismiAltM2,
        /// SerbestKismiUstM2 and SerbestKismiOran therefore leave the free rule's partial band at
        /// zero until set.
        /// </summary>
        public bool KolonDuvarJoin { get; set; }

        public bool SoveModelle { get; set; }

        public double SoveDerinlikCm { get; set; }

        public double SoveKapanisCm { get; set; }

        public OlcumKurali OlcumKurali { get; set; } = OlcumKurali.Turkiye;

        public double SerbestKismiAltM2 { get; set; }

        public double SerbestKismiUstM2 { get; set; }

        public double SerbestKismiOran { get; set; }

        /// <summary>
        /// A null key throws from TryGetValue when PozNolari is present. A key with no usable
        /// number is returned unchanged, so "SIVA_DIS_3cm" with an empty entry yields
        /// "SIVA_DIS_3cm".
        /// </summary>
        public string ResolvePozNo(string anahtar)
        {
            string pozNo;
            if (PozNolari != null && PozNolari.TryGetValue(anahtar, out pozNo) && !string.IsNullOrWhiteSpace(pozNo))
            {
                return pozNo;
            }
            return anahtar;
        }

        /// <summary>
        /// Differs from GetPozNameForCsv only in the language: Dil.Aktif here, Dil.CsvDili there.
        /// </summary>
        public string GetPozName(string anahtar, string kategori)
        {
            return PozAdiBul(anahtar, kategori, Dil.Aktif);
        }

        public string GetPozNameForCsv(string anahtar, string kategori)
        {
            return PozAdiBul(anahtar, kategori, Dil.CsvDili);
        }

        /// <summary>
        /// Each fallback step is tried only when the one before gives nothing: a non-blank
        /// override, then a non-empty language-pack string, then the category localized into the
        /// same language.
        /// </summary>
        private string PozAdiBul(string anahtar, string kategori, DilKodu dil)
        {
            string pozAdi;
            if (PozAdlari != null && PozAdlari.TryGetValue(anahtar, out pozAdi) && !string.IsNullOrWhiteSpace(pozAdi))
            {
                return pozAdi;
            }
            string paketAdi = DilPaketiPozAdi(anahtar, dil);
            if (!string.IsNullOrEmpty(paketAdi))
            {
                return paketAdi;
            }
            return CategoryLocalizer.Localize(kategori, dil);
        }

        /// <summary>
        /// Only the five default type keys have pack entries. Every other key returns null, so its
        /// name falls through to the category.
        /// </summary>
        private static string DilPaketiPozAdi(string anahtar, DilKodu dil)
        {
            switch (anahtar)
            {
                case "SIVA_IC_2cm":
                    return Dil.S(dil, "Poz_IcDuvar");
                case "SIVA_DIS_3cm":
                    return Dil.S(dil, "Poz_DisCephe");
                case "SIVA_KIRIS_2cm":
                    return Dil.S(dil, "Poz_KirisYan");
                case "SIVA_KIRISALTI_2cm":
                    return Dil.S(dil, "Poz_KirisAlti");
                case "SIVA_TAVAN_2cm":
                    return Dil.S(dil, "Poz_Tavan");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tam maps to Bol, and everything else, including an undefined numeric value, maps to Tam.
        /// </summary>
        public SovePaylasimi TersPaylasim
        {
            get
            {
                if (SovePaylasim != SovePaylasimi.Tam)
                {
                    return SovePaylasimi.Tam;
                }
                return SovePaylasimi.Bol;
            }
        }

        /// <summary>
        /// Only Bol gives "bol". Tam and any undefined value give "tam".
        /// </summary>
        public static string SovePaylasimiKey(SovePaylasimi paylasim)
        {
            if (paylasim != SovePaylasimi.Bol)
            {
                return "tam";
            }
            return "bol";
        }
    }
}
