/*
 * Holds the results of one estimate as mutable collections and settable fields, and derives every
 * total on demand instead of storing it. Each Total property walks Zones.Values afresh on every
 * read, so a change to any ZoneSummary shows in the next read with no refresh step, and an empty
 * Zones gives zero.
 */
using System;
using System.Collections.Generic;
using TelbeMex.Core.Config;

namespace Estimating
{
    /// <summary>
    /// A whole estimate: rooms, zones keyed by poz, material tallies keyed by location,
    /// per-id reveal area maps for both sharing modes, and totals over all zones.
    /// </summary>
    public sealed class Estimate
    {
        public List<RoomRecord> Rooms { get; } = new List<RoomRecord>();

        /// <summary>
        /// Ordinal comparison keeps key order independent of the current culture, so zones iterate,
        /// and totals add up, in the same sequence on every machine.
        /// </summary>
        public SortedDictionary<string, ZoneSummary> Zones { get; } = new SortedDictionary<string, ZoneSummary>(StringComparer.Ordinal);

        public SortedDictionary<string, MaterialTally> Materials { get; } = new SortedDictionary<string, MaterialTally>(StringComparer.Ordinal);

        public int SkippedCount { get; set; }

        /// <summary>
        /// Has the same shape as the result of Allocator.Allocate, which under SovePaylasimi.Bol
        /// divides an area among openings that share a label; Allocator.Total sums such a map.
        /// </summary>
        public Dictionary<long, double> SoveAreas { get; set; } = new Dictionary<long, double>();

        public Dictionary<long, double> OtherModeSoveAreas { get; set; } = new Dictionary<long, double>();

        public SovePaylasimi Mode { get; set; }

        public DeductionResult Deductions { get; set; } = new DeductionResult();

        public double TotalNetArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.NetArea;
                return total;
            }
        }

        public double TotalSoveArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.SoveArea;
                return total;
            }
        }

        public double TotalPlasterArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.PlasterArea;
                return total;
            }
        }

        public double TotalAddedOpeningArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.AddedOpeningArea;
                return total;
            }
        }

        /// <summary>
        /// BilledArea is read as each zone stores it; nothing here recomputes it from the other
        /// zone areas.
        /// </summary>
        public double TotalBilledArea
        {
            get
            {
                double total = 0d;
                foreach (ZoneSummary zone in Zones.Values) total += zone.BilledArea;
                return total;
            }
        }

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
