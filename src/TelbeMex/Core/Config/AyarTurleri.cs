/*
 * Holds the enums shared by the settings catalog, the measurement rule and the type decision. Each
 * starts at an explicit zero, so default(T) is its first member.
 */
namespace TelbeMex.Core.Config
{
    public enum AyarGrubu
    {
        Siva = 0,
        Tavan,
        Metraj,
        Genel,
    }

    public enum AyarTipi
    {
        Ondalik = 0,
        TamSayi,
        Mantik,
        Metin,
        Secenek,
        Tablo,
        Sira,
    }

    public enum OlcumKurali
    {
        Turkiye = 0,
        Nrm2,
        Din18350,
        Serbest,
    }

    public enum SovePaylasimi
    {
        Tam = 0,
        Bol,
    }

    public enum TavanKotKaynagi
    {
        Ceiling = 0,
        Doseme,
        Duvar,
        Kat,
        Bbox,
    }

    /// <summary>
    /// The result set of PlasterHelpers.DecideAction.
    /// </summary>
    public enum TipKarari
    {
        Uret = 0,
        Kullan,
        Guncelle,
        Reddet,
    }
}
