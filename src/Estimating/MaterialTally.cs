using System;
using System.Collections.Generic;

namespace Estimating
{
    /// <summary>
    /// Summed quantities of one material, with an ordinal-sorted set of tags.
    /// </summary>
    public sealed class MaterialTally
    {
        /// <summary>
        /// Plain holder with no checks. Tags is read-only and created once here, so callers add to
        /// it and never replace it.
        /// </summary>
        public string Label { get; set; } = "";
        public int Quantity { get; set; }
        public double NetArea { get; set; }
        public double SoveArea { get; set; }
        public double PlasterArea { get; set; }
        public double AddedOpeningArea { get; set; }
        public double BilledArea { get; set; }
        /// <summary>
        /// Ordinal comparison makes tag order and duplicate detection case-sensitive and
        /// independent of culture.
        /// </summary>
        public SortedSet<string> Tags { get; } = new SortedSet<string>(StringComparer.Ordinal);
    }
}
