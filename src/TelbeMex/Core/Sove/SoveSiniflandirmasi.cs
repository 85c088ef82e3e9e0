/*
 * Holds the enums that classify Sove edges, rejection reasons, profile sources and closing-plane
 * sources. Each zero member is the value of an uninitialised field.
 */
using TelbeMex.Core.Config;

namespace TelbeMex.Core.Sove
{
    public enum SoveKenari
    {
        SolYan = 0,
        SagYan,
        LentoAlti,
        DenizlikUstu,
    }

    public enum SoveRet
    {
        Yok = 0,
        ProfilOlcusuYok,
        KapanisDuzlemiCozulemedi,
        KapanisKonumuGecersiz,
        KabukYok,
        OlcuGecersiz,
        KasaTamKapatiyor,
    }

    public enum ProfilKaynagi
    {
        Kaba = 0,
        Nominal,
        Yok,
    }

    public enum KapanisKaynagi
    {
        DogramaGeometrisi = 0,
        Ayar,
        KasasizTanimli,
        OrtaDuzlem,
        Cozulemedi,
    }
}
