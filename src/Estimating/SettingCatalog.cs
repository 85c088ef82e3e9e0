/*
 * Holds a fixed catalog describing the editable settings, built once when the class is first used.
 * Each descriptor's Key must equal a public instance property name on SivaAyarlari. FindProperty
 * resolves that name by reflection, and ReadValue and WriteValue use it to get and set the value.
 * Numeric descriptors carry inclusive bounds that WriteValue enforces through IsInRange. Option
 * and order descriptors expand into "AyarSecenek_<enum type>_<member>" keys, one per enum member.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TelbeMex.Core.Config;

namespace Estimating
{
    public static class SettingCatalog
    {
        public static readonly string[] VersionKeys = new string[] { "Surum", "Marker" };

        /// <summary>
        /// The list keeps insertion order, and AllDefinitions and GetByGroup both return entries in
        /// that order.
        /// </summary>
        private static readonly List<SettingDescriptor> definitions = BuildDefinitions();

        public static IReadOnlyList<SettingDescriptor> AllDefinitions
        {
            get
            {
                return definitions;
            }
        }

        private static List<SettingDescriptor> BuildDefinitions()
        {
            List<SettingDescriptor> tanimlar = new List<SettingDescriptor>
            {
                NumberSetting("SivaKalinlikCm", AyarGrubu.Siva, 0.5, 10.0, "cm"),
                TextSetting("DuvarTipAdi", AyarGrubu.Siva),
                TextSetting("MalzemeAdi", AyarGrubu.Siva),
                NumberSetting("DisKalinlikCm", AyarGrubu.Siva, 0.5, 15.0, "cm"),
                TextSetting("DisTipAdi", AyarGrubu.Siva),
                TextSetting("DisMalzemeAdi", AyarGrubu.Siva),
                BoolSetting("DisKolonSivasi", AyarGrubu.Siva),
                BoolSetting("SoveModelle", AyarGrubu.Siva),
                NumberSetting("SoveKapanisCm", AyarGrubu.Siva, 0.0, 50.0, "cm"),
                BoolSetting("KolonDuvarJoin", AyarGrubu.Genel),
                NumberSetting("KirisKalinlikCm", AyarGrubu.Siva, 0.5, 10.0, "cm"),
                TextSetting("KirisTipAdi", AyarGrubu.Siva),
                TextSetting("KirisAltTipAdi", AyarGrubu.Siva),
                BoolSetting("TavanUret", AyarGrubu.Tavan),
                NumberSetting("TavanKalinlikCm", AyarGrubu.Tavan, 0.5, 10.0, "cm"),
                TextSetting("TavanTipAdi", AyarGrubu.Tavan),
                NumberSetting("TavanBindirmeCm", AyarGrubu.Tavan, 0.0, 5.0, "cm"),
                BoolSetting("TavanAltindaKes", AyarGrubu.Tavan)
            };
            // Option, order and table entries get no minimum, maximum or unit; only NumberSetting
            // fills those.
            tanimlar.Add(new SettingDescriptor
            {
                Key = "TavanKotSirasi",
                SettingType = AyarTipi.Sira,
                Group = AyarGrubu.Tavan
            });
            tanimlar.Add(BoolSetting("SoveDahil", AyarGrubu.Metraj));
            tanimlar.Add(NumberSetting("SoveDerinlikCm", AyarGrubu.Metraj, 0.0, 100.0, "cm"));
            tanimlar.Add(new SettingDescriptor
            {
                Key = "SovePaylasim",
                SettingType = AyarTipi.Secenek,
                Group = AyarGrubu.Metraj
            });
            tanimlar.Add(new SettingDescriptor
            {
                Key = "OlcumKurali",
                SettingType = AyarTipi.Secenek,
                Group = AyarGrubu.Metraj
            });
            tanimlar.Add(NumberSetting("SerbestEsikM2", AyarGrubu.Metraj, 0.0, 50.0, "m2"));
            tanimlar.Add(NumberSetting("SerbestKismiAltM2", AyarGrubu.Metraj, 0.0, 50.0, "m2"));
            tanimlar.Add(NumberSetting("SerbestKismiUstM2", AyarGrubu.Metraj, 0.0, 50.0, "m2"));
            tanimlar.Add(NumberSetting("SerbestKismiOran", AyarGrubu.Metraj, 0.0, 1.0, "0-1"));
            tanimlar.Add(BoolSetting("SerbestKenardakiDusulur", AyarGrubu.Metraj));
            tanimlar.Add(new SettingDescriptor
            {
                Key = "PozNolari",
                SettingType = AyarTipi.Tablo,
                Group = AyarGrubu.Metraj
            });
            tanimlar.Add(new SettingDescriptor
            {
                Key = "PozAdlari",
                SettingType = AyarTipi.Tablo,
                Group = AyarGrubu.Metraj
            });
            tanimlar.Add(TextSetting("MetrajTabloAdi", AyarGrubu.Metraj));
            tanimlar.Add(TextSetting("TipOnEki", AyarGrubu.Genel));
            tanimlar.Add(NumberSetting("MinSegmentCm", AyarGrubu.Genel, 0.0, 100.0, "cm"));
            tanimlar.Add(NumberSetting("VarsayilanYukseklikCm", AyarGrubu.Genel, 100.0, 1000.0, "cm"));
            return tanimlar;
        }

        /// <summary>
        /// Every descriptor this helper builds is typed Ondalik, so no entry in the catalog is
        /// TamSayi.
        /// </summary>
        private static SettingDescriptor NumberSetting(string ad, AyarGrubu grup, double enAz, double enCok, string birim)
        {
            return new SettingDescriptor
            {
                Key = ad,
                SettingType = AyarTipi.Ondalik,
                Group = grup,
                Minimum = enAz,
                Maximum = enCok,
                Unit = birim
            };
        }

        private static SettingDescriptor TextSetting(string ad, AyarGrubu grup)
        {
            return new SettingDescriptor
            {
                Key = ad,
                SettingType = AyarTipi.Metin,
                Group = grup
            };
        }

        private static SettingDescriptor BoolSetting(string ad, AyarGrubu grup)
        {
            return new SettingDescriptor
            {
                Key = ad,
                SettingType = AyarTipi.Mantik,
                Group = grup
            };
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, and the first match wins. "sivakalinlikcm"
        /// finds nothing, and null or empty input returns null.
        /// </summary>
        public static SettingDescriptor FindByName(string ad)
        {
            if (string.IsNullOrEmpty(ad))
            {
                return null;
            }
            foreach (SettingDescriptor tanim in definitions)
            {
                if (string.Equals(tanim.Key, ad, StringComparison.Ordinal))
                {
                    return tanim;
                }
            }
            return null;
        }

        /// <summary>
        /// Each call builds a new list, which is empty when no descriptor is in the group.
        /// </summary>
        public static IReadOnlyList<SettingDescriptor> GetByGroup(AyarGrubu grup)
        {
            List<SettingDescriptor> grubunkiler = new List<SettingDescriptor>();
            foreach (SettingDescriptor tanim in definitions)
            {
                if (tanim.Group == grup)
                {
                    grubunkiler.Add(tanim);
                }
            }
            return grubunkiler;
        }

        /// <summary>
        /// Array properties are unwrapped to their element type. So TavanKotSirasi with
        /// TavanKotKaynagi.Duvar gives "AyarSecenek_TavanKotKaynagi_Duvar", the same format
        /// GetOptionKeys produces. A null value yields a key ending in "_", and an unknown key
        /// returns null.
        /// </summary>
        public static string BuildOptionKey(SettingDescriptor parametre, object deger)
        {
            Type tip = FindProperty(parametre)?.PropertyType;
            if (tip == null)
            {
                return null;
            }
            if (tip.IsArray)
            {
                tip = tip.GetElementType();
            }
            return "AyarSecenek_" + tip.Name + "_" + deger;
        }

        /// <summary>
        /// The method yields keys only for Secenek and Sira descriptors whose property, or array
        /// element, is an enum. For OlcumKurali it gives four keys, from
        /// "AyarSecenek_OlcumKurali_Turkiye" to "AyarSecenek_OlcumKurali_Serbest", in the order of
        /// the enum's values. Any other case gives an empty list, never null.
        /// </summary>
        public static IReadOnlyList<string> GetOptionKeys(SettingDescriptor parametre)
        {
            List<string> anahtarlar = new List<string>();
            if (parametre == null || (parametre.SettingType != AyarTipi.Secenek && parametre.SettingType != AyarTipi.Sira))
            {
                return anahtarlar;
            }
            Type tip = FindProperty(parametre)?.PropertyType;
            if (tip == null)
            {
                return anahtarlar;
            }
            if (tip.IsArray)
            {
                tip = tip.GetElementType();
            }
            if (tip == null || !tip.IsEnum)
            {
                return anahtarlar;
            }
            foreach (object deger in Enum.GetValues(tip))
            {
                anahtarlar.Add("AyarSecenek_" + tip.Name + "_" + deger);
            }
            return anahtarlar;
        }

        public static PropertyInfo FindProperty(SettingDescriptor parametre)
        {
            if (parametre == null)
            {
                return null;
            }
            // The lookup is by exact, case-sensitive name, so renaming a SivaAyarlari property
            // without changing its catalog key makes every reflective access for that setting
            // return null or false.
            return typeof(SivaAyarlari).GetProperty(parametre.Key, BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// Null comes back for a missing property, for null settings and for a getter that throws,
        /// so callers cannot tell these apart from a stored null.
        /// </summary>
        public static object ReadValue(SivaAyarlari ayarlar, SettingDescriptor parametre)
        {
            PropertyInfo ozellik = FindProperty(parametre);
            if (ozellik == null || ayarlar == null)
            {
                return null;
            }
            try
            {
                return ozellik.GetValue(ayarlar);
            }
            catch
            {
                return null;
            }
        }

        public static bool WriteValue(SivaAyarlari ayarlar, SettingDescriptor parametre, object deger)
        {
            PropertyInfo ozellik = FindProperty(parametre);
            if (ozellik == null || ayarlar == null || !ozellik.CanWrite)
            {
                return false;
            }
            // Numeric input is validated before anything is written. For SivaKalinlikCm, "3.5"
            // parses with the invariant culture and passes the 0.5..10 range, while 12 fails and
            // leaves the property unchanged. A value that cannot convert returns false.
            if (parametre.IsNumeric && deger != null)
            {
                double sayi;
                try
                {
                    sayi = Convert.ToDouble(deger, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return false;
                }
                if (!IsInRange(parametre, sayi))
                {
                    return false;
                }
            }
            try
            {
                // Conversion happens only when the value is not already of the property's type. A
                // TamSayi setting gets an int made by a cast that truncates toward zero, so 3.9 is
                // stored as 3. Any exception from SetValue becomes false.
                if (deger != null && !ozellik.PropertyType.IsInstanceOfType(deger) && parametre.IsNumeric)
                {
                    double donusen = Convert.ToDouble(deger, CultureInfo.InvariantCulture);
                    ozellik.SetValue(ayarlar, (parametre.SettingType == AyarTipi.TamSayi) ? ((object)(int)donusen) : donusen);
                }
                else
                {
                    ozellik.SetValue(ayarlar, deger);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Non-numeric or null descriptors always pass. NaN and infinity always fail. Both bounds
        /// are inclusive, so for 0..1 the values 0 and 1 are accepted.
        /// </summary>
        public static bool IsInRange(SettingDescriptor parametre, double deger)
        {
            if (parametre == null || !parametre.IsNumeric)
            {
                return true;
            }
            if (double.IsNaN(deger) || double.IsInfinity(deger))
            {
                return false;
            }
            return deger >= parametre.Minimum && deger <= parametre.Maximum;
        }
    }
}
