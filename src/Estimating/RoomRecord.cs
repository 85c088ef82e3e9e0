namespace Estimating
{
    /// <summary>
    /// One room row of an estimate.
    /// </summary>
    public sealed class RoomRecord
    {
        /// <summary>
        /// Plain row holder. Nothing here links Area, Height and Volume, or Cost, Rate, Margin and
        /// Total, so a caller that changes one must update the others.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; } = "";
        public string Code { get; set; } = "";
        public string Level { get; set; } = "";
        public string Department { get; set; } = "";
        public double Area { get; set; }
        public double Perimeter { get; set; }
        public double Height { get; set; }
        public double Volume { get; set; }
        public double Cost { get; set; }
        public double Unit { get; set; }
        public double Rate { get; set; }
        public double Margin { get; set; }
        public double Total { get; set; }
        public string Note { get; set; } = "";
    }
}
