namespace TelbeMex.Core.Config
{
    /// <summary>
    /// Paylaşılan parametre adları (bkz. WallDimensioning.SharedParameters.ParameterSpecs). Metraj tablosunun
    /// gösterdiği ve metraj tablosu komutunun doldurduğu altı SVT_ parametresidir.
    /// </summary>
    public static class SivaKonfig
    {
        public const string PARAM_NET_ALAN = "SVT_NET_ALAN";
        public const string PARAM_SOVE_ALAN = "SVT_SOVE_ALAN";
        public const string PARAM_SIVA_ALANI = "SVT_SIVA_ALANI";
        public const string PARAM_POZ = "SVT_POZ";
        public const string PARAM_POZ_ADI = "SVT_POZ_ADI";
        public const string PARAM_MAHAL = "SVT_MAHAL";
    }
}
