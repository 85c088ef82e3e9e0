/*
 * Reads and writes JSON text using plain .NET objects: objects become Dictionary<string, object>
 * with ordinal keys, arrays become List<object>, strings stay strings, every number becomes a
 * double, true/false become bool and null stays null. Parsing is recursive descent. The readers
 * share the text and a ref position; each Read method starts on its token's first character and
 * leaves the position just past it. Parse then requires that only whitespace remains. GetPath and
 * the Get helpers walk a parsed tree by dotted key paths, and Serialize writes such a tree, or
 * other common values, back as compact JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Estimating {
    public static class Json {
        /// <summary>
        /// Throws ArgumentNullException for null and FormatException for malformed input or
        /// leftover content. For example, "1 2" reads 1, skips the space to position 2, finds 2
        /// &lt; 3 and throws at position 2. Surrounding whitespace, as in "  [1]  ", is accepted.
        /// </summary>
        public static object Parse(string metin) {
            if ((metin == null)) {
                throw new global::System.ArgumentNullException(nameof(metin));
            }
            int position = 0;
            object result = ParseValue(metin, ref position);
            SkipWhitespace(metin, ref position);
            if ((position < metin.Length)) {
                throw new global::System.FormatException("JSON sonunda beklenmeyen karakter: konum " + position);
            }
            return result;
        }
        /// <summary>
        /// Every exception is swallowed, including those from null input and malformed text. A
        /// valid document whose top level is not an object, such as "[1]" or "5", also yields an
        /// empty dictionary, so callers cannot tell an empty document from a broken one.
        /// </summary>
        public static Dictionary<string, object> ParseObject(string text) {
            try {
                return Parse(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
            } catch (System.Exception ex) {
                return new Dictionary<string, object>();
            }
        }
        /// <summary>
        /// Only space, tab, CR and LF are skipped, the four whitespace characters JSON allows. Any
        /// other character stops the scan and is handled, or rejected, by the caller.
        /// </summary>
        private static void SkipWhitespace(string text, ref int position) {
            while (((position < text.Length) && ((text[position] == ' ') || ((text[position] == '\t') || ((text[position] == '\r') || (text[position] == '\n')))))) {
                position++;
            }
        }
        /// <summary>
        /// Dispatches on the first non-whitespace character. Anything that is not one of the six
        /// leaders goes to ReadNumber. A stray ']' after a trailing comma, as in "[1,]", therefore
        /// consumes nothing there, and the empty number text fails to parse and throws.
        /// </summary>
        private static object ParseValue(string text, ref int position) {
            SkipWhitespace(text, ref position);
            // This is reached when input ends where a value is required, for example "" or "[1,",
            // where the array loop calls back in at position 3 of 3.
            if ((position >= text.Length)) {
                throw new global::System.FormatException("JSON beklenmedik biçimde bitti.");
            }
            char current = text[position];
            if ((current == '{')) {
                return ReadObject(text, ref position);
            }
            if ((current == '[')) {
                return ReadArray(text, ref position);
            }
            if ((current == '\"')) {
                return ReadString(text, ref position);
            }
            if ((current == 't')) {
                ExpectLiteral(text, ref position, "true");
                return true;
            }
            if ((current == 'f')) {
                ExpectLiteral(text, ref position, "false");
                return false;
            }
            if ((current == 'n')) {
                ExpectLiteral(text, ref position, "null");
                return null;
            }
            return ReadNumber(text, ref position);
        }
        private static void ExpectLiteral(string text, ref int position, string literal) {
            // The length test runs first, so CompareOrdinal never reads past the text. The ordinal
            // comparison makes "True" fail. Only the literal's own characters are checked, so in
            // "truex" the x is left for the caller, where it fails as trailing content or as a
            // missing separator.
            if ((((position + literal.Length) > text.Length) || (global::System.String.CompareOrdinal(text, position, literal, 0, literal.Length) != 0))) {
                throw new global::System.FormatException("Geçersiz JSON sabiti, konum " + position);
            }
            position += literal.Length;
        }
        private static Dictionary<string, object> ReadObject(string text, ref int position) {
            // The ordinal comparer makes keys case-sensitive, so "a" and "A" are separate members.
            Dictionary<string, object> result = new Dictionary<string, object>(global::System.StringComparer.Ordinal);
            position++;
            SkipWhitespace(text, ref position);
            // An empty object is settled before the loop because the loop requires a key. As a
            // result, "{,}" and a trailing comma such as {"a":1,} both throw at the key check.
            if (((position < text.Length) && (text[position] == '}'))) {
                position++;
                return result;
            }
            while (true) {
                SkipWhitespace(text, ref position);
                if (((position >= text.Length) || (text[position] != '\"'))) {
                    throw new global::System.FormatException("JSON nesnesinde anahtar bekleniyordu, konum " + position);
                }
                string key = ReadString(text, ref position);
                SkipWhitespace(text, ref position);
                if (((position >= text.Length) || (text[position] != ':'))) {
                    throw new global::System.FormatException("JSON nesnesinde \':\' bekleniyordu, konum " + position);
                }
                position++;
                // Assignment rather than Add means a duplicate key keeps only its last value, with
                // no error.
                result[key] = ParseValue(text, ref position);
                SkipWhitespace(text, ref position);
                if ((position >= text.Length)) {
                    throw new global::System.FormatException("JSON nesnesi kapanmadı.");
                }
                // Any character other than a comma ends the member list and must then be '}'. The
                // end-of-text check just above guarantees that the index at the closing check is
                // in range.
                if ((text[position] != ',')) {
                    break;
                }
                position++;
            }
            if ((text[position] == '}')) {
                position++;
                return result;
            }
            throw new global::System.FormatException("JSON nesnesinde \',\' ya da \'}\' bekleniyordu, konum " + position);
        }
        private static List<object> ReadArray(string text, ref int position) {
            List<object> result = new List<object>();
            position++;
            SkipWhitespace(text, ref position);
            // An empty array is handled up front. After a comma the loop always expects another
            // value, so "[1,]" fails in ParseValue rather than here.
            if (((position < text.Length) && (text[position] == ']'))) {
                position++;
                return result;
            }
            while (true) {
                // ParseValue skips its own leading whitespace, so "[ 1 , 2 ]" needs no extra
                // skipping before each element.
                result.Add(ParseValue(text, ref position));
                SkipWhitespace(text, ref position);
                if ((position >= text.Length)) {
                    throw new global::System.FormatException("JSON dizisi kapanmadı.");
                }
                if ((text[position] != ',')) {
                    break;
                }
                position++;
            }
            // The loop leaves only through the break, which happens with position still inside the
            // text, so this index is valid.
            if ((text[position] == ']')) {
                position++;
                return result;
            }
            throw new global::System.FormatException("JSON dizisinde \',\' ya da \']\' bekleniyordu, konum " + position);
        }
        /// <summary>
        /// Expects position on the opening quote and returns the decoded content with position just
        /// after the closing quote. Every character other than a backslash or a quote, including
        /// raw control characters and line breaks, is copied unchanged.
        /// </summary>
        private static string ReadString(string text, ref int position) {
            position++;
            StringBuilder result = new StringBuilder();
            while (true) {
                if ((position >= text.Length)) {
                    throw new global::System.FormatException("JSON metni kapanmadı.");
                }
                // The post-increment already moves past the character, so a closing quote returns
                // with position correctly beyond it.
                char current = text[position++];
                if ((current == '\"')) {
                    return result.ToString();
                }
                if ((current != '\\')) {
                    result.Append(current);
                    continue;
                }
                // This covers a backslash as the very last character of the text.
                if ((position >= text.Length)) {
                    throw new global::System.FormatException("JSON kaçış dizisi eksik.");
                }
                char escape = text[position++];
                if ((escape == '\"')) {
                    result.Append('\"');
                    continue;
                }
                if ((escape == '\\')) {
                    result.Append('\\');
                    continue;
                }
                if ((escape == '/')) {
                    result.Append('/');
                    continue;
                }
                if ((escape == 'b')) {
                    result.Append('\b');
                    continue;
                }
                if ((escape == 'f')) {
                    result.Append('\f');
                    continue;
                }
                if ((escape == 'n')) {
                    result.Append('\n');
                    continue;
                }
                if ((escape == 'r')) {
                    result.Append('\r');
                    continue;
                }
                if ((escape == 't')) {
                    result.Append('\t');
                    continue;
                }
                if ((escape != 'u')) {
                    throw new global::System.FormatException("Bilinmeyen JSON kaçışı: \\" + escape);
                }
                if ((position + 4 > text.Length)) {
                    throw new global::System.FormatException("JSON \\u eksik.");
                }
                result.Append(((char)(ushort.Parse(text.Substring(position, 4), global::System.Globalization.NumberStyles.HexNumber, global::System.Globalization.CultureInfo.InvariantCulture))));
                position += 4;
            }
        }
        /// <summary>
        /// Greedily takes an optional sign and then any run of digits, '.', 'e', 'E', '+' and '-',
        /// and leaves validation to double.TryParse with invariant culture. For example, "-1.5e3,"
        /// consumes "-1.5e3", stops at the comma and yields -1500. A run such as "1-2" is taken
        /// whole and fails. Integers also come back as double, so 42 is 42.0.
        /// </summary>
        private static double ReadNumber(string text, ref int position) {
            int start = position;
            if ((position < text.Length) && (text[position] == '-' || text[position] == '+')) position++;
            while ((position < text.Length) && (char.IsDigit(text[position]) || text[position] == '.' || text[position] == 'e' || text[position] == 'E' || text[position] == '+' || text[position] == '-')) {
                position++;
            }
            // The text is empty when the first character matched nothing, which sends unexpected
            // characters to the format error below.
            string numberText = text.Substring(start, position - start);
            double number;
            if (double.TryParse(numberText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) {
                return number;
            }
            throw new global::System.FormatException("Geçersiz JSON sayısı: \'" + numberText + "\'");
        }
        /// <summary>
        /// Splits the path on '.' and descends only through Dictionary&lt;string, object&gt;
        /// levels. For example, "a.b" on {"a":{"b":3}} gives 3.0. A list or scalar in mid-path
        /// yields null, so array elements cannot be addressed, and a key that itself contains '.'
        /// cannot be reached. A null result can mean a missing key, a non-object level or a JSON
        /// null.
        /// </summary>
        public static object GetPath(object root, string path) {
            if (((root == null) || string.IsNullOrEmpty(path))) {
                return null;
            }
            object current = root;
            string[] segments = path.Split(new char[] { '.' });
            for (int index = 0; (index < segments.Length); index++) {
                string segment = segments[index];
                Dictionary<string, object> map = (current as Dictionary<string, object>);
                // TryGetValue writes the next level into current, so a successful lookup advances
                // the walk without a separate assignment.
                if (((map == null) || ! map.TryGetValue(segment, out current))) {
                    return null;
                }
            }
            return current;
        }
        /// <summary>
        /// A double is formatted with invariant culture, so 2.5 gives "2.5" whatever the user's
        /// locale. A bool gives lower-case "true" or "false". Objects, arrays and missing paths
        /// return the fallback.
        /// </summary>
        public static string GetString(object root, string path, string fallback = null) {
            object value = GetPath(root, path);
            if ((value == null)) {
                return fallback;
            }
            if ((value is string text)) {
                return text;
            }
            if ((value is double)) {
                return ((double)(value)).ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            }
            if ((value is bool)) {
                bool boolValue = (bool)(value);
                return boolValue ? "true" : "false";
            }
            return fallback;
        }
        /// <summary>
        /// Numeric strings are also accepted, so "3.25" gives 3.25. Bools, objects, arrays and
        /// unparseable strings give null.
        /// </summary>
        public static double? GetDouble(object root, string path) {
            object value = GetPath(root, path);
            if ((value is double)) {
                return (double)(value);
            }
            if ((value is string text)) {
                double parsed;
                if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed)) {
                    return parsed;
                }
            }
            return null;
        }
        /// <summary>
        /// A string counts when it equals "true" or "false" ignoring case, so "TRUE" gives true,
        /// while "1" or "yes" give null.
        /// </summary>
        public static bool? GetBool(object root, string path) {
            object value = GetPath(root, path);
            if ((value is bool)) {
                return (bool)(value);
            }
            if ((value is string text)) {
                if (string.Equals(text, "true", global::System.StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
                if (string.Equals(text, "false", global::System.StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }
            }
            return null;
        }
        public static string Serialize(object value) {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, value);
            return builder.ToString();
        }
        /// <summary>
        /// The order of the type tests matters. String is tested before IEnumerable, or it would be
        /// written as an array of characters. IDictionary&lt;string, object&gt; is tested before
        /// IEnumerable, or an object would become an array of pairs. A Dictionary&lt;string,
        /// string&gt; does not match the dictionary test and falls to the sequence branch, which is
        /// why SettingsStore.FormatValue copies tables into Dictionary&lt;string, object&gt; first.
        /// </summary>
        private static void WriteValue(StringBuilder builder, object value) {
            if ((value == null)) {
                builder.Append("null");
                return;
            }
            if ((value is string text)) {
                WriteString(builder, text);
                return;
            }
            if ((value is bool)) {
                bool boolValue = ((bool)(value));
                builder.Append(boolValue ? "true" : "false");
                return;
            }
            if ((value is int)) {
                int intValue = ((int)(value));
                builder.Append(intValue.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            if ((value is long)) {
                long longValue = ((long)(value));
                builder.Append(longValue.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            if ((value is double)) {
                double doubleValue = ((double)(value));
                // The "R" format writes enough digits for the same double to parse back, for
                // example 0.1 becomes "0.1" rather than a long expansion.
                builder.Append(doubleValue.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            if ((value is global::System.DateTime)) {
                global::System.DateTime dateValue = (global::System.DateTime)(value);
                // A DateTime is written as an ISO 8601 round-trip string. Parse has no date type,
                // so it reads this back as a plain string.
                WriteString(builder, dateValue.ToString("o", global::System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            if ((value is global::System.Collections.Generic.IDictionary<string, object> dictionary)) {
                builder.Append('{');
                bool firstEntry = true;
                foreach (global::System.Collections.Generic.KeyValuePair<string, object> entry in dictionary) {
                    if ((firstEntry == false)) {
                        builder.Append(',');
                    }
                    firstEntry = false;
                    WriteString(builder, entry.Key);
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                }
                builder.Append('}');
                return;
            }
            if ((value is global::System.Collections.IEnumerable sequence)) {
                builder.Append('[');
                bool firstItem = true;
                foreach (object item in sequence) {
                    if ((firstItem == false)) {
                        builder.Append(',');
                    }
                    firstItem = false;
                    WriteValue(builder, item);
                }
                builder.Append(']');
                return;
            }
            // Any other type falls back to a JSON string of its invariant text. For example, an
            // enum value becomes its name and 1.5m becomes "1.5" in quotes.
            WriteString(builder, global::System.Convert.ToString(value, global::System.Globalization.CultureInfo.InvariantCulture));
        }
        private static void WriteString(StringBuilder builder, string value) {
            builder.Append('\"');
            string text = (value ?? "");
            for (int index = 0; (index < text.Length); index++) {
                char current = text[index];
                if ((current == '\"')) {
                    builder.Append("\\\"");
                    continue;
                }
                if ((current == '\\')) {
                    builder.Append("\\\\");
                    continue;
                }
                if ((current == '\b')) {
                    builder.Append("\\b");
                    continue;
                }
                if ((current == '\f')) {
                    builder.Append("\\f");
                    continue;
                }
                if ((current == '\n')) {
                    builder.Append("\\n");
                    continue;
                }
                if ((current == '\r')) {
                    builder.Append("\\r");
                    continue;
                }
                if ((current == '\t')) {
                    builder.Append("\\t");
                    continue;
                }
                if ((current < ' ')) {
                    builder.Append("\\u").Append(((int)(current)).ToString("x4", global::System.Globalization.CultureInfo.InvariantCulture));
                }
                else {
                    builder.Append(current);
                }
            }
            builder.Append('\"');
        }
    }
}
