/*
 * Formats a number with a fixed two or three decimals, a comma as decimal mark and no thousands
 * separator, e.g. 1234.5 gives "1234,50".
 */
namespace Estimating
{
    public static class NumberFormatter
    {
        public static string FormatTwoDecimals(double deger)
        {
            return deger.ToString("F2", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');
        }

        public static string FormatThreeDecimals(double deger)
        {
            return deger.ToString("F3", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');
        }
    }
}
