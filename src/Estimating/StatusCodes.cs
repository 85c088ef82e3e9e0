/*
 * Inspects status codes made of fields separated by '|'. IsDis checks whether the second field
 * starts with the DIS- prefix. ParseDisNumber reads the number after that prefix, or from a fourth
 * field starting with H, which takes precedence. IsSoveCode accepts exactly three fields, where
 * the last is SOVE, a space and a SoveKenari edge. Null or empty codes give false or null
 * throughout.
 */
using System;
using TelbeMex.Core.Sove;

namespace Estimating {
    public static class StatusCodes {
        public const string DisPrefix = "DIS-";
        public const string SovePrefix = "SOVE";
        /// <summary>
        /// The prefix must be on the second field, so "A|DIS-7" is true while "DIS-7" alone is
        /// false.
        /// </summary>
        public static bool IsDis(string code) {
            string[] parts = SplitParts(code);
            return ((parts != null) && (parts.Length > 1)) && parts[1].StartsWith(DisPrefix, global::System.StringComparison.Ordinal);
        }
        public static long? ParseDisNumber(string code) {
            string[] parts = SplitParts(code);
            if ((parts == null)) {
                return null;
            }
            string digits = null;
            // When the fourth field starts with H but the rest is not a number, the result is null
            // and the DIS- field is not tried.
            if (((parts.Length > 3) && parts[3].StartsWith("H", global::System.StringComparison.Ordinal))) {
                // HYBRID: "H143" → 143.
                digits = parts[3].Substring(1);
            } else {
                if (((parts.Length > 1) && parts[1].StartsWith(DisPrefix, global::System.StringComparison.Ordinal))) {
                    // LEGACY: "DIS-161" → 161.
                    digits = parts[1].Substring(DisPrefix.Length);
                }
            }
            if (string.IsNullOrEmpty(digits)) {
                return null;
            }
            long number;
            // NumberStyles.Integer allows a leading sign and surrounding whitespace, so "A|DIS- 5"
            // still gives 5.
            if (!long.TryParse(digits, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out number)) {
                return null;
            }
            return number;
        }
        public static bool IsSoveCode(string code) {
            string[] parts = SplitParts(code);
            if (((parts == null) || (parts.Length != 3))) {
                return false;
            }
            string text = parts[2];
            // The field must be longer than "SOVE " so that the edge part has at least one
            // character.
            if ((text.Length <= (SovePrefix.Length + 1))) {
                return false;
            }
            if ((! text.StartsWith(SovePrefix, global::System.StringComparison.Ordinal))) {
                return false;
            }
            if ((text[SovePrefix.Length] != ' ')) {
                return false;
            }
            string edge = text.Substring((SovePrefix.Length + 1));
            foreach (string name in global::System.Enum.GetNames(typeof(SoveKenari))) {
                if (string.Equals(name, edge, global::System.StringComparison.Ordinal)) {
                    return true;
                }
            }
            // When the edge is not an exact enum name, the text goes to
            // EnumNameParser.IndexOfLetter, and the code is accepted only when the result lies
            // between 0 and the number of SoveKenari names minus one.
            int index = EnumNameParser.IndexOfLetter(edge);
            return ((index >= 0) && (index < global::System.Enum.GetNames(typeof(SoveKenari)).Length));
        }
        /// <summary>
        /// Split keeps empty fields, so "a||b" has three parts and position-based checks still line
        /// up.
        /// </summary>
        private static string[] SplitParts(string code) {
            if (( ! string.IsNullOrEmpty(code))) {
                return code.Split(new char[] { '|' });
            }
            return null;
        }
    }
}
