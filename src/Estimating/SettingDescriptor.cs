/*
 * Describes one setting: its key, AyarTipi, AyarGrubu, numeric limits, unit and the resource keys
 * derived from the key. SettingsStore writes the key as the JSON property name and branches on the
 * type when reading and formatting values.
 */
using TelbeMex.Core.Config;

namespace Estimating {
    public sealed class SettingDescriptor {
        /// <summary>
        /// Key starts as "" rather than null, so the derived label keys are never built from null.
        /// Unit has no initial value and stays null until set.
        /// </summary>
        private string key = "";
        private AyarTipi settingType;
        private AyarGrubu group;
        private double minimum;
        private double maximum;
        private string unit;
        public string Key {
            get { return key; }
            set { key = value; }
        }
        public AyarTipi SettingType {
            get { return settingType; }
            set { settingType = value; }
        }
        public AyarGrubu Group {
            get { return group; }
            set { group = value; }
        }
        public double Minimum {
            get { return minimum; }
            set { minimum = value; }
        }
        public double Maximum {
            get { return maximum; }
            set { maximum = value; }
        }
        public string Unit {
            get { return unit; }
            set { unit = value; }
        }
        /// <summary>
        /// Derived on each read, so a Key of X gives "AyarAlan_X" here and "AyarAlan_X_Aciklama"
        /// for the description.
        /// </summary>
        public string LabelKey {
            get { return "AyarAlan_" + Key; }
        }
        public string DescriptionKey {
            get { return "AyarAlan_" + Key + "_Aciklama"; }
        }
        /// <summary>
        /// Only Ondalik and TamSayi count as numeric, matching the two types
        /// SettingsStore.ApplyValue accepts JSON numbers for.
        /// </summary>
        public bool IsNumeric {
            get { return (SettingType == AyarTipi.Ondalik) || (SettingType == AyarTipi.TamSayi); }
        }
    }
}
