namespace Estimating
{
    /// <summary>
    /// One plaster element to measure: identity, level, location, poz, category, dimensions and volume.
    /// </summary>
    public sealed class ProjectDetails
    {
        /// <summary>
        /// Plain data holder with no checks. Strings default to empty rather than null, and numbers
        /// default to zero.
        /// </summary>
        public long Id { get; set; }
        public string Level { get; set; } = "";
        public string Location { get; set; } = "";
        public string PozNo { get; set; } = "";
        public string Category { get; set; } = "";
        public double Length { get; set; }
        public double Height { get; set; }
        public double NetArea { get; set; }
        public double GrossArea { get; set; }
        public double Volume { get; set; }
        public string Notes { get; set; } = "";
    }
}
