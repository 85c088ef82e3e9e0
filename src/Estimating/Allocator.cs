using System.Collections.Generic;
using TelbeMex.Core.Config;

namespace Estimating
{
    /// <summary>
    /// Sums opening areas per opening id, optionally splitting the area of
    /// openings that share a label.
    /// </summary>
    public static class Allocator
    {
        /// <summary>
        /// Returns an empty map when disabled or when openings is null. Null openings, and openings
        /// whose perimeter or reveal depth is not positive, are skipped.
        /// </summary>
        public static Dictionary<long, double> Allocate(IEnumerable<Opening> openings, SovePaylasimi mode, bool enabled = true)
        {
            var result = new Dictionary<long, double>();
            if (!enabled || openings == null)
            {
                return result;
            }

            // Labels are counted in a first pass so the divisor is known before any area is added.
            var usable = new List<Opening>();
            var labelCounts = new Dictionary<string, int>();
            foreach (Opening opening in openings)
            {
                if (opening == null || opening.Perimeter <= 0d || opening.SoveDepth <= 0d)
                {
                    continue;
                }

                usable.Add(opening);
                // A null label never shares. An empty label counts as a label like any other.
                if (opening.Label != null)
                {
                    labelCounts.TryGetValue(opening.Label, out int count);
                    labelCounts[opening.Label] = count + 1;
                }
            }

            foreach (Opening opening in usable)
            {
                int divisor = 1;
                // Only the Bol mode divides. For example, three usable openings labelled "A", each
                // 2 by 1, get 2/3 each.
                if (mode == SovePaylasimi.Bol && opening.Label != null
                    && labelCounts.TryGetValue(opening.Label, out int shared) && shared > 1)
                {
                    divisor = shared;
                }

                // Repeated ids accumulate instead of overwriting.
                result.TryGetValue(opening.Id, out double sum);
                result[opening.Id] = sum + opening.Perimeter * opening.SoveDepth / divisor;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 for a null or empty map.
        /// </summary>
        public static double Total(Dictionary<long, double> areas)
        {
            double total = 0d;
            if (areas == null)
            {
                return total;
            }

            foreach (double value in areas.Values)
            {
                total += value;
            }

            return total;
        }
    }
}
