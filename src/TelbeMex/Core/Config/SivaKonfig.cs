namespace TelbeMex.Core.Config
{
    /// <summary>
    /// Paylaşılan parametre adları (bkz. WallDimensioning.SharedParameters.ParameterSpecs). Metraj tablosunun
    /// gösterdiği ve metraj tablosu komutunun doldurduğu altı SVT_ parametresidir.
    /// </summary>
    public static class SivaKonfig
    {
        public const string PARAM_OZELALAN = "SVT_NET_ALAN";
        public const string PARAM_SOVALYE = "SVT_SOVE_ALAN";
        public const string PARAM_SIVALI = "SVT_SIVA_ALANI";
        public const string PARAM_DUVARDA_SOVA = "SVT_POZ";
        public const string PARAM_SIVA_YUKSEKLIK = "SVT_POZ_ADI";
        public const string PARAM_KAMU = "SVT_MAHAL";

        // ParameterSpecs'in kalan alan satırları aynı üç alan parametresini adlandırır.
        public const string PARAM_SIVASIZ = PARAM_OZELALAN;
        public const string PARAM_BESIN = PARAM_SOVALYE;
        public const string PARAM_CEV = PARAM_SIVALI;
        public const string PARAM_SIVA_DISI = PARAM_SIVALI;
    }
}
