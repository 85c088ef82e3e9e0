/*
 * Loads and saves a SivaAyarlari object as a JSON file under the user's roaming application-data
 * folder, keeping the loaded instance in a static cache. Load parses the file with
 * Json.ParseObject and passes each entry to ApplyValues, which finds the descriptor in
 * SettingCatalog and converts the value according to its AyarTipi. Save writes only the settings
 * that differ from a freshly constructed SivaAyarlari, so the file holds overrides, and then
 * clears the cache so the next Load reads the file again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using TelbeMex.Core.Config;

namespace Estimating {
    public static class SettingsStore {
        /// <summary>
        /// This is null until the first Load, and again after ResetCache or a successful Save.
        /// </summary>
        private static SivaAyarlari cached;
        /// <summary>
        /// The path is computed on every access from the current user's ApplicationData folder plus
        /// a fixed subfolder and file name.
        /// </summary>
        public static string SettingsFilePath {
            get {
                return global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), "TelbeMex", "ayarlar.json");
            }
        }
        /// <summary>
        /// Every call returns the same instance until the cache is reset, so a caller that changes
        /// it changes what later callers see. A missing file gives pure defaults. A read or apply
        /// failure is logged, and whatever was applied so far is still cached, so the file is not
        /// retried on later calls.
        /// </summary>
        public static SivaAyarlari Load() {
            if ((cached != null)) {
                return cached;
            }
            SivaAyarlari settings = new SivaAyarlari();
            try {
                if (global::System.IO.File.Exists(SettingsFilePath)) {
                    // ParseObject already turns malformed JSON into an empty dictionary, so a
                    // corrupt file yields defaults without reaching the catch. The catch covers
                    // I/O failures and similar errors.
                    Dictionary<string, object> values = Json.ParseObject(File.ReadAllText(SettingsFilePath, System.Text.Encoding.UTF8));
                    ApplyValues(settings, values);
                    Logger.AppendLine("Kullanıcı ayarları okundu: {0}", SettingsFilePath);
                }
            } catch (System.Exception ex) {
                Logger.WriteError("", ex);
            }
            cached = settings;
            return settings;
        }
        public static void ResetCache() {
            cached = null;
        }
        /// <summary>
        /// Returns false for a null argument or for any failure while creating the folder or
        /// writing, which is logged.
        /// </summary>
        public static bool Save(SivaAyarlari settings) {
            if ((settings == null)) {
                return false;
            }
            try {
                string folder = global::System.IO.Path.GetDirectoryName(SettingsFilePath);
                // The folder is created on the first save. An empty directory name is skipped
                // rather than passed to CreateDirectory.
                if (( ! (string.IsNullOrEmpty(folder) || global::System.IO.Directory.Exists(folder)))) {
                    global::System.IO.Directory.CreateDirectory(folder);
                }
                // UTF8Encoding(false) writes no byte-order mark. Load reads with Encoding.UTF8,
                // which accepts a file with or without one.
                global::System.IO.File.WriteAllText(SettingsFilePath, SerializeSettings(settings), new global::System.Text.UTF8Encoding(false));
                Logger.AppendLine("Kullanıcı ayarları yazıldı: {0}", SettingsFilePath);
                // The cache is cleared rather than set to the saved object, so the next Load
                // builds a new instance from the file just written.
                ResetCache();
                return true;
            } catch (global::System.Exception ex) {
                Logger.WriteError("", ex);
                return false;
            }
        }
        /// <summary>
        /// Produces one line per non-default setting in SettingCatalog.AllDefinitions order, with a
        /// two-space indent and the key escaped through Json.Serialize. All defaults give "{\n}\n";
        /// one override gives "{\n  \"key\": value\n}\n".
        /// </summary>
        public static string SerializeSettings(SivaAyarlari settings) {
            SivaAyarlari defaults = new SivaAyarlari();
            List<string> lines = new List<string>();
            foreach (SettingDescriptor descriptor in SettingCatalog.AllDefinitions) {
                object value = SettingCatalog.ReadValue(settings, descriptor);
                object defaultValue = SettingCatalog.ReadValue(defaults, descriptor);
                // Values equal to those of a new SivaAyarlari are left out, so on load they come
                // from the constructor instead of the file.
                if (ValuesEqual(descriptor, value, defaultValue)) {
                    continue;
                }
                lines.Add("  " + Json.Serialize(descriptor.Key) + ": " + FormatValue(descriptor, value));
            }
            StringBuilder builder = new StringBuilder();
            builder.Append("{\n");
            builder.Append(string.Join(",\n", lines.ToArray()));
            if ((lines.Count > 0)) {
                builder.Append('\n');
            }
            builder.Append("}\n");
            return builder.ToString();
        }
        /// <summary>
        /// Each entry is applied independently. An unknown key is logged and skipped, and an
        /// exception is caught per key, so one bad entry does not stop the rest.
        /// </summary>
        private static void ApplyValues(SivaAyarlari settings, Dictionary<string, object> values) {
            if ((values == null)) {
                return;
            }
            foreach (global::System.Collections.Generic.KeyValuePair<string, object> entry in values) {
                SettingDescriptor descriptor = SettingCatalog.FindByName(entry.Key);
                if ((descriptor == null)) {
                    Logger.AppendLine("Ayar dosyasında tanınmayan anahtar atlandı: {0}", entry.Key);
                    continue;
                }
                try {
                    ApplyValue(settings, descriptor, entry.Value);
                } catch (global::System.Exception ex) {
                    Logger.WriteError("Ayar alanı: " + descriptor.Key, ex);
                }
            }
        }
        /// <summary>
        /// Matches on the runtime type that Json produces. Numbers arrive as double for both
        /// Ondalik and TamSayi, JSON objects as Dictionary&lt;string, object&gt; and arrays as
        /// List&lt;object&gt;. Any other pairing, such as the string "5" for a numeric setting, is
        /// dropped without a log line.
        /// </summary>
        private static void ApplyValue(SivaAyarlari settings, SettingDescriptor descriptor, object value) {
            if ((((descriptor.SettingType == AyarTipi.Ondalik) || (descriptor.SettingType == AyarTipi.TamSayi)) && (value is double))) {
                double number = ((double)(value));
                // A false result from WriteValue is logged together with the descriptor's Minimum
                // and Maximum, formatted with invariant culture.
                if ( ! SettingCatalog.WriteValue(settings, descriptor, number)) {
                    Logger.AppendLine("Ayar aralık dışı, yok sayıldı: {0} = {1} (geçerli: {2}–{3})", descriptor.Key, number.ToString(global::System.Globalization.CultureInfo.InvariantCulture), descriptor.Minimum.ToString(global::System.Globalization.CultureInfo.InvariantCulture), descriptor.Maximum.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                }
                return;
            }
            if (((descriptor.SettingType == AyarTipi.Mantik) && (value is bool))) {
                SettingCatalog.WriteValue(settings, descriptor, value);
                return;
            }
            if (((descriptor.SettingType == AyarTipi.Metin) && (value is string text))) {
                SettingCatalog.WriteValue(settings, descriptor, text);
                return;
            }
            if (((descriptor.SettingType == AyarTipi.Secenek) && (value is string option))) {
                ApplyOption(settings, descriptor, option);
                return;
            }
            if (((descriptor.SettingType == AyarTipi.Tablo) && (value is Dictionary<string, object> table))) {
                ApplyTable(settings, descriptor, table);
                return;
            }
            if (((descriptor.SettingType == AyarTipi.Sira) && (value is List<object> sequence))) {
                ApplySequence(settings, descriptor, sequence);
                return;
            }
        }
        /// <summary>
        /// Converts the string with EnumNameParser for the property's own type. The throw sends a
        /// false result into the same catch as a SetValue failure, so both are logged the same way.
        /// </summary>
        private static void ApplyOption(SivaAyarlari settings, SettingDescriptor descriptor, string option) {
            PropertyInfo property = SettingCatalog.FindProperty(descriptor);
            if ((property == null)) {
                return;
            }
            try {
                object parsed;
                if ( ! EnumNameParser.TryParseEnumName(property.PropertyType, option, out parsed)) {
                    throw new global::System.ArgumentException(option);
                }
                property.SetValue(settings, parsed);
            } catch {
                Logger.AppendLine("Ayar seçeneği tanınmadı, varsayılan kaldı: {0} = {1}", descriptor.Key, option);
            }
        }
        /// <summary>
        /// Writes into the dictionary that ReadValue returns, without assigning it back. Keys
        /// absent from the JSON keep their current values, string values replace existing ones, and
        /// null becomes "". Numbers, bools and nested values are skipped. If the property does not
        /// give a Dictionary&lt;string, string&gt;, nothing changes.
        /// </summary>
        private static void ApplyTable(SivaAyarlari settings, SettingDescriptor descriptor, Dictionary<string, object> table) {
            Dictionary<string, string> target = (SettingCatalog.ReadValue(settings, descriptor) as Dictionary<string, string>);
            if ((target == null)) {
                return;
            }
            foreach (global::System.Collections.Generic.KeyValuePair<string, object> entry in table) {
                if ((entry.Value is string text)) {
                    target[entry.Key] = text;
                    continue;
                }
                if ((entry.Value == null)) {
                    target[entry.Key] = "";
                }
            }
        }
        /// <summary>
        /// Requires the property to be an array of an enum type. Any other property type leaves the
        /// setting untouched.
        /// </summary>
        private static void ApplySequence(SivaAyarlari settings, SettingDescriptor descriptor, List<object> sequence) {
            PropertyInfo property = SettingCatalog.FindProperty(descriptor);
            if ((property == null)) {
                return;
            }
            Type elementType = property.PropertyType.GetElementType();
            if (((elementType == null) || ! elementType.IsEnum)) {
                return;
            }
            List<object> items = new List<object>();
            foreach (object entry in sequence) {
                // Non-string entries are dropped silently, while names that fail to parse are
                // logged and skipped, so only the parsable names survive, in their original order.
                if ((entry is string name)) {
                    try {
                        object parsed;
                        if ( ! EnumNameParser.TryParseEnumName(elementType, name, out parsed)) {
                            throw new global::System.ArgumentException(name);
                        }
                        items.Add(parsed);
                    } catch {
                        Logger.AppendLine("Ayar sırasında tanınmayan öge atlandı: {0} → {1}", descriptor.Key, name);
                        continue;
                    }
                }
            }
            // When every entry is dropped, the existing value is kept rather than replaced by an
            // empty array.
            if ((items.Count == 0)) {
                Logger.AppendLine("Ayar sırası boş kaldı, varsayılan korundu: {0}", descriptor.Key);
                return;
            }
            // Array.CreateInstance builds an array of the enum element type, because a
            // List<object> or object[] cannot be assigned to that property through SetValue.
            global::System.Array array = global::System.Array.CreateInstance(elementType, items.Count);
            for (int index = 0; (index < items.Count); index++) {
                array.SetValue(items[index], index);
            }
            property.SetValue(settings, array);
        }
        /// <summary>
        /// Shapes each value the way ApplyValue reads it back. An option becomes a string of its
        /// Convert.ToString text, which for an enum is its name. A sequence becomes an array of
        /// such names, and a table becomes an object without blank values. Everything else goes
        /// straight to Json.Serialize.
        /// </summary>
        private static string FormatValue(SettingDescriptor descriptor, object value) {
            if ((descriptor.SettingType == AyarTipi.Secenek)) {
                return Json.Serialize(global::System.Convert.ToString(value, global::System.Globalization.CultureInfo.InvariantCulture));
            }
            if ((descriptor.SettingType == AyarTipi.Sira)) {
                List<object> names = new List<object>();
                if ((value is global::System.Array array)) {
                    foreach (object item in array) {
                        names.Add(global::System.Convert.ToString(item, global::System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                return Json.Serialize(names);
            }
            if ((descriptor.SettingType == AyarTipi.Tablo)) {
                Dictionary<string, object> entries = new Dictionary<string, object>();
                // The table is copied into Dictionary<string, object> because Json.Serialize
                // writes only IDictionary<string, object> as a JSON object.
                if ((value is Dictionary<string, string> table)) {
                    foreach (global::System.Collections.Generic.KeyValuePair<string, string> entry in table) {
                        if ( ! string.IsNullOrWhiteSpace(entry.Value)) {
                            entries[entry.Key] = entry.Value;
                        }
                    }
                }
                return Json.Serialize(entries);
            }
            return Json.Serialize(value);
        }
        /// <summary>
        /// Two nulls are equal, and a single null is unequal. Tables are compared as maps in which
        /// missing and null count as "", and a key present only in the second table must have a
        /// blank value. For example, {a:"1"} equals {a:"1", b:""} but not {a:"1", b:"2"}. Sequences
        /// are compared element by element.
        /// </summary>
        private static bool ValuesEqual(SettingDescriptor descriptor, object value, object other) {
            if ((value == null) || (other == null)) {
                return ((value == null) && (other == null));
            }
            AyarTipi settingType = descriptor.SettingType;
            if ((settingType == AyarTipi.Tablo)) {
                Dictionary<string, string> first;
                Dictionary<string, string> second;
                first = (value as Dictionary<string, string>);
                second = (other as Dictionary<string, string>);
                if (((first == null) || (second == null))) {
                    return object.Equals(value, other);
                }
                foreach (global::System.Collections.Generic.KeyValuePair<string, string> entry in first) {
                    string otherText;
                    second.TryGetValue(entry.Key, out otherText);
                    if ( ! string.Equals((entry.Value ?? ""), (otherText ?? ""), global::System.StringComparison.Ordinal)) {
                        return false;
                    }
                }
                foreach (global::System.Collections.Generic.KeyValuePair<string, string> entry in second) {
                    if (( ! first.ContainsKey(entry.Key) && ! string.IsNullOrWhiteSpace(entry.Value))) {
                        return false;
                    }
                }
                return true;
            }
            if ((settingType == AyarTipi.Sira)) {
                global::System.Array firstArray;
                global::System.Array secondArray;
                firstArray = (value as global::System.Array);
                secondArray = (other as global::System.Array);
                if (((firstArray == null) || (secondArray == null))) {
                    return object.Equals(value, other);
                }
                if ((firstArray.Length != secondArray.Length)) {
                    return false;
                }
                for (int index = 0; (index < firstArray.Length); index++) {
                    // Boxed enum values compare equal only when both their type and their value
                    // match.
                    if ( ! object.Equals(firstArray.GetValue(index), secondArray.GetValue(index))) {
                        return false;
                    }
                }
                return true;
            }
            // object.Equals on boxed values also requires the same runtime type, so an int 1 and a
            // double 1 count as different.
            return object.Equals(value, other);
        }
    }
}
