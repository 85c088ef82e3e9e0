namespace Estimating
{
    using System;
    using TelbeMex.Core.Yerellestirme;

    public static class LocationLocalizer
    {
        public const string ExternalFacadeLabel = "(dış cephe)";

        public static string Localize(string mahal, DilKodu dil)
        {
            // Only the exact facade label is translated. Other values pass through, and null
            // becomes an empty string.
            if (mahal == ExternalFacadeLabel)
            {
                return Dil.S(dil, "Mahal_DisCephe");
            }

            return mahal ?? "";
        }

        public static string LocalizeActive(string mahal)
        {
            return Localize(mahal, Dil.Aktif);
        }

        public static string LocalizeForCsv(string mahal)
        {
            return Localize(mahal, Dil.CsvDili);
        }
    }

    public static class NumberFormatter
    {
        public static string FormatTwoDecimals(double deger)
        {
            // Fixed two decimals with a comma separator, whatever the thread culture. For example,
            // 1234.5 becomes "1234,50", with no grouping.
            return deger.ToString("F2", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');
        }

        public static string FormatThreeDecimals(double deger)
        {
            return deger.ToString("F3", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');
        }
    }
}
