namespace Estimating
{
    /// <summary>
    /// A single opening with its dimensions and an optional shared label.
    /// </summary>
    public sealed class Opening
    {
        /// <summary>
        /// Allocator keys its result by this id, so openings that share an id have their areas
        /// added together.
        /// </summary>
        public long Id { get; set; }

        public double Perimeter { get; set; }

        public double SoveDepth { get; set; }

        /// <summary>Openings with the same label may share their area.</summary>
        public string Label { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double MeasuredArea { get; set; }

        public bool IsAtEdge { get; set; }

        /// <summary>
        /// Uses Width and Height, not Perimeter and SoveDepth. For example, a width of 2 and a
        /// height of 0.5 give an area of 1.
        /// </summary>
        public double Area => Width * Height;

        /// <summary>
        /// True only when both the area and the measured area are strictly positive, so zero or
        /// negative values count as invalid.
        /// </summary>
        public bool IsValid => Area > 0d && MeasuredArea > 0d;
    }
}
