/*
 * Holds what DeductionCalculator.BuildDeductions found: one item per non-null opening, counts and
 * areas for each outcome, and the undeducted area summed per item id. A new instance already
 * carries a Turkiye rule with the Turkish source note, so an empty result reads as that rule.
 */
namespace Estimating
{
    using System.Collections.Generic;
    using TelbeMex.Core.Config;

    public sealed class DeductionResult
    {
        public DeductionResult()
        {
            var varsayilan = new MeasurementRule();
            varsayilan.Rule = OlcumKurali.Turkiye;
            varsayilan.SourceNote = MeasurementRule.TurkishSourceNote;
            this.Rule = varsayilan;
            this.AreaByItem = new Dictionary<long, double>();
            this.Items = new List<DeductionItem>();
        }

        public MeasurementRule Rule { get; set; }

        public Dictionary<long, double> AreaByItem { get; set; }

        public List<DeductionItem> Items { get; }

        public int FullCount { get; set; }

        public double FullArea { get; set; }

        public int PartialCount { get; set; }

        public double PartialArea { get; set; }

        public int NoneCount { get; set; }

        public int InvalidCount { get; set; }

        public double TotalAddedArea { get; set; }

        /// <summary>
        /// Also true for an empty result, where nothing was added.
        /// </summary>
        public bool HasNoAddedArea => this.TotalAddedArea <= 0;
    }

    public sealed class DeductionItem
    {
        public long Id { get; set; }

        public double Area { get; set; }

        public double MeasuredArea { get; set; }

        /// <summary>
        /// Deducted share: 0 leaves the whole measured area added, 1 leaves none.
        /// </summary>
        public double Portion { get; set; }

        public double Excess { get; set; }

        public bool IsEdge { get; set; }

        public bool IsInvalid { get; set; }
    }
}
