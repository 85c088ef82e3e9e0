/*
 * Holds the language codes for reports and the choices for CSV language.
 */
namespace TelbeMex.Core.Yerellestirme
{
    /// <summary>Eklenti-geneli rapor/CSV dil desteği.</summary>
    public enum DilKodu
    {
        Tr = 0,
        En,
        Es,
    }

    /// <summary>
    /// DilIleAyni is zero, so an unset region defaults to it.
    /// </summary>
    public enum CsvBolgesi
    {
        DilIleAyni = 0,
        Tr,
        En,
        Es,
    }
}
