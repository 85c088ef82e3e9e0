namespace Estimating
{
    /// <summary>
    /// Summed figures of one zone of an estimate.
    /// </summary>
    public sealed class ZoneSummary
    {
        /// <summary>
        /// Each of these values is added into the matching Estimate total.
        /// </summary>
        public string Title { get; set; } = "";
        public string Category { get; set; } = "";
        public int Count { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Area { get; set; }
        public double Depth { get; set; }
        public double Volume { get; set; }
        public double Cost { get; set; }
        public double Margin { get; set; }
    }
}
