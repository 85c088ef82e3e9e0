namespace Estimating
{
    /// <summary>
    /// One room row of an estimate.
    /// </summary>
    public sealed class RoomRecord
    {
        /// <summary>
        /// Plain row holder. Nothing here links Length, GrossArea and NetArea, or SoveArea,
        /// AddedOpeningArea, BilledArea and Volume, so a caller that changes one must update the others.
        /// </summary>
        public long Id { get; set; }
        public string Level { get; set; } = "";
        public string Location { get; set; } = "";
        public string PozNo { get; set; } = "";
        public string Category { get; set; } = "";
        public double Length { get; set; }
        public double Height { get; set; }
        public double GrossArea { get; set; }
        public double NetArea { get; set; }
        public double SoveArea { get; set; }
        public double PlasterArea { get; set; }
        public double AddedOpeningArea { get; set; }
        public double BilledArea { get; set; }
        public double Volume { get; set; }
        public string Note { get; set; } = "";
    }
}
