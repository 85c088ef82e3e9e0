using System;
using System.Collections.Generic;
using TelbeMex.Core.Config;

namespace Estimating
{
    /// <summary>
    /// A whole estimate: rooms, zones keyed by name, material tallies,
    /// per-id area and cost maps, and totals over all zones.
    /// </summary>
    public sealed class Estimate
    {
        public List<RoomRecord> Rooms { get; } = new List<RoomRecord>();

        /// <summary>
        /// Ordinal ordering keeps zone enumeration, and so summation order, the same across
        /// cultures.
        /// </summary>
        public SortedDictionary<string, ZoneSummary> Zones { get; } = new SortedDictionary<string, ZoneSummary>(StringComparer.Ordinal);

        public SortedDictionary<string, MaterialTally> Materials { get; } = new SortedDictionary<string, MaterialTally>(StringComparer.Ordinal);

        public int Revision { get; set; }

        /// <summary>
        /// Per-id map with the same shape as the result of Allocator.Allocate. The setter allows
        /// replacing it, including with null.
        /// </summary>
        public Dictionary<long, double> Areas { get; set; } = new Dictionary<long, double>();

        public Dictionary<long, double> Costs { get; set; } = new Dictionary<long, double>();

        public SovePaylasimi Mode { get; set; }

        public DeductionResult Rules { get; set; } = new DeductionResult();

        /// <summary>
        /// Each total is recomputed from Zones on every read, so it reflects current contents and
        /// is 0 when there are no zones.
        /// </summary>
        public double TotalHeight
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Height;
                return total;
            }
        }

        public double TotalArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Area;
                return total;
            }
        }

        public double TotalDepth
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Depth;
                return total;
            }
        }

        public double TotalVolume
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Volume;
                return total;
            }
        }

        public double TotalCost
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Cost;
                return total;
            }
        }

        /// <summary>
        /// Integer sum, so a very large total count can overflow int.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int total = 0;
                foreach (ZoneSummary zone in Zones.Values) total += zone.Count;
                return total;
            }
        }
    }
}
