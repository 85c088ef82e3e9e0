/*
 * Fixed Turkish display labels for wall, beam side, beam underside and ceiling plaster.
 */
namespace Estimating
{
    public static class PlasterLabels
    {
        public const string WallPlaster = "Duvar Sıvası";
        public const string BeamSidePlaster = "Kiriş Yan Sıvası";
        public const string BeamUnderPlaster = "Kiriş Altı Sıvası";
        public const string CeilingPlaster = "Tavan Sıvası";
    }
}
