/*
 * Holds small helpers for deciding what to do with an existing plaster type and for renaming it by
 * thickness. DecideAction combines AreClose and StartsWithIgnoreCase. StripThicknessSuffix uses
 * FormatCm, so the suffix it searches for has the same format it writes.
 */
using System;
using System.Globalization;
using TelbeMex.Core.Config;

namespace Estimating
{
    public static class PlasterHelpers
    {
        /// <summary>
        /// The checks run in a fixed order: a missing type gives Uret, a matching thickness gives
        /// Kullan, a name without the prefix gives Reddet, and otherwise the result is Guncelle.
        /// Because an empty or null prefix never matches, a type whose thickness differs is then
        /// rejected.
        /// </summary>
        public static TipKarari DecideAction(bool tipVar, double mevcutKalinlik, double istenenKalinlik, string tipAdi, string onEk)
        {
            if (!tipVar)
            {
                return TipKarari.Uret;
            }
            if (AreClose(mevcutKalinlik, istenenKalinlik))
            {
                return TipKarari.Kullan;
            }
            if (!StartsWithIgnoreCase(tipAdi, onEk))
            {
                return TipKarari.Reddet;
            }
            return TipKarari.Guncelle;
        }

        public const double Tolerance = 0.01;
        /// <summary>
        /// Equal within 0.01 inclusive: 2.0 and 2.005 are close, 2.0 and 2.02 are not. NaN on
        /// either side is never close.
        /// </summary>
        public static bool AreClose(double birinci, double ikinci)
        {
            if (double.IsNaN(birinci) || double.IsNaN(ikinci))
            {
                return false;
            }
            return Math.Abs(birinci - ikinci) <= Tolerance;
        }

        public static bool StartsWithIgnoreCase(string metin, string onEk)
        {
            if (string.IsNullOrEmpty(metin) || string.IsNullOrEmpty(onEk))
            {
                return false;
            }
            return metin.ToUpperInvariant().StartsWith(onEk.ToUpperInvariant(), StringComparison.Ordinal);
        }

        /// <summary>
        /// For example, "SIVA_IC_2cm" with an old thickness of 2.0 and a new one of 3.5 gives
        /// "SIVA_IC_3.5cm". The method returns null when the name does not end with the formatted
        /// old thickness.
        /// </summary>
        public static string StripThicknessSuffix(string tipAdi, double eskiKalinlik, double yeniKalinlik)
        {
            if (string.IsNullOrEmpty(tipAdi))
            {
                return null;
            }
            string eskiEk = FormatCm(eskiKalinlik);
            if (!tipAdi.EndsWith(eskiEk, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return tipAdi.Substring(0, tipAdi.Length - eskiEk.Length) + FormatCm(yeniKalinlik);
        }

        public static string FormatCm(double deger)
        {
            // Invariant culture with at most three decimals: 2.0 gives "2cm", 1.25 gives "1.25cm",
            // and 0.12345 gives "0.123cm".
            return deger.ToString("0.###", CultureInfo.InvariantCulture) + "cm";
        }
    }
}
