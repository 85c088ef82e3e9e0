/*
 * Gives display text for a location: only the exact ExternalFacadeLabel string is replaced by the
 * Mahal_DisCephe entry for the chosen language, and any other value passes through, with null
 * becoming an empty string.
 */
namespace Estimating
{
    using System;
    using TelbeMex.Core.Yerellestirme;

    public static class LocationLocalizer
    {
        public const string ExternalFacadeLabel = "(dış cephe)";

        public static string Localize(string mahal, DilKodu dil)
        {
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
}
