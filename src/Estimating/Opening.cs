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

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>Openings with the same label may share their area.</summary>
        public string Label { get; set; }

        public double Sill { get; set; }

        public double Depth { get; set; }

        public double Elevation { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Uses Sill and Depth, not Width and Height. For example, a sill of 2 and a depth of 0.5
        /// give an area of 1.
        /// </summary>
        public double Area => Sill * Depth;

        /// <summary>
        /// True only when both the area and the elevation are strictly positive, so zero or
        /// negative values count as invalid.
        /// </summary>
        public bool IsValid => Area > 0d && Elevation > 0d;
    }
}
