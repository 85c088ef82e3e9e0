/*
 * Plain holder of one zone's summed figures, read by the total properties of Estimate; no member
 * here keeps the areas consistent with one another.
 */
namespace Estimating
{
    /// <summary>
    /// Summed figures of one zone of an estimate.
    /// </summary>
    public sealed class ZoneSummary
    {
        public string Title { get; set; } = "";
        public string Category { get; set; } = "";
        /// <summary>
        /// Estimate.TotalCount sums this as an int.
        /// </summary>
        public int Count { get; set; }
        public double Length { get; set; }
        public double GrossArea { get; set; }
        public double NetArea { get; set; }
        public double SoveArea { get; set; }
        public double PlasterArea { get; set; }
        public double AddedOpeningArea { get; set; }
        public double BilledArea { get; set; }
        public double Volume { get; set; }
    }
}
