/*
 * Resolves a text name to a member of any enum type. It tries a case-insensitive match on the
 * member names first. If none matches, it treats a single letter as an index through IndexOfLetter
 * and picks the public static field at that position.
 */
using System;
using System.Reflection;

namespace Estimating
{
    public static class EnumNameParser
    {
        /// <summary>
        /// Maps one ASCII letter to an interleaved index, upper case on even numbers and lower case
        /// on odd ones: "A" gives 0, "a" gives 1, "B" gives 2, "c" gives 5. Null, any length other
        /// than one, and non-ASCII-letter input all give -1.
        /// </summary>
        public static int IndexOfLetter(string harf)
        {
            if (harf == null || harf.Length != 1)
            {
                return -1;
            }
            char c = harf[0];
            if (c >= 'A' && c <= 'Z')
            {
                return 2 * (c - 'A');
            }
            if (c >= 'a' && c <= 'z')
            {
                return 2 * (c - 'a') + 1;
            }
            return -1;
        }

        public static bool TryParseEnumName(Type enumType, string ad, out object sonuc)
        {
            sonuc = null;
            if (enumType == null || !enumType.IsEnum || string.IsNullOrEmpty(ad))
            {
                return false;
            }
            string[] names = Enum.GetNames(enumType);
            // A name match wins even over a one-letter input, so a member actually named "B" is
            // returned before "B" is read as index 2.
            foreach (string uyeAdi in names)
            {
                if (string.Equals(uyeAdi, ad, StringComparison.OrdinalIgnoreCase))
                {
                    sonuc = Enum.Parse(enumType, uyeAdi);
                    return true;
                }
            }
            int harfSirasi = IndexOfLetter(ad);
            Array values = Enum.GetValues(enumType);
            // For a four-member enum, "b" gives index 3 and picks the fourth field, while "c"
            // gives 5, which is past the end and fails. The index is checked against both the
            // value count and the field count.
            if (harfSirasi < 0 || harfSirasi >= values.Length)
            {
                return false;
            }
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            if (harfSirasi >= fields.Length)
            {
                return false;
            }
            sonuc = fields[harfSirasi].GetValue(null);
            return true;
        }
    }
}
