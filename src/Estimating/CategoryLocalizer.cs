/*
 * Turns a plaster category code into text for a given language, with shortcuts for the active
 * language and the CSV language.
 */
namespace Estimating
{
    using TelbeMex.Core.Yerellestirme;

    public static class CategoryLocalizer
    {
        public static string CategoryKey(string kod)
        {
            switch (kod)
            {
                case PlasterLabels.WallPlaster:
                    return "Kategori_DuvarSivasi";
                case PlasterLabels.BeamSidePlaster:
                    return "Kategori_KirisYanSivasi";
                case PlasterLabels.BeamUnderPlaster:
                    return "Kategori_KirisAltiSivasi";
                case PlasterLabels.CeilingPlaster:
                    return "Kategori_TavanSivasi";
                default:
                    // Null and every code other than the four PlasterLabels constants have no key,
                    // which makes Localize fall back to the raw code.
                    return null;
            }
        }

        public static string Localize(string kod, DilKodu dil)
        {
            var anahtar = CategoryKey(kod);
            // Example: an unknown code X comes back as X, and null comes back as an empty string.
            return anahtar == null ? (kod ?? "") : Dil.S(dil, anahtar);
        }

        public static string LocalizeActive(string kod)
        {
            return Localize(kod, Dil.Aktif);
        }

        public static string LocalizeForCsv(string kod)
        {
            return Localize(kod, Dil.CsvDili);
        }
    }
}
