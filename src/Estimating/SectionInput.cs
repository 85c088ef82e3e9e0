/*
 * Defines the plain input model that SectionCalculator.Calculate reads: measurements, optional
 * start and end positions, source enums and a list of LabeledFlag openings. No checks happen here;
 * Calculate validates ranges and presence.
 */
using System.Collections.Generic;
using TelbeMex.Core.Sove;

namespace Estimating
{
    /// <summary>Etiketli açık/kapalı işaret — kesitteki bir boşluk.</summary>
    public sealed class LabeledFlag
    {
        private string _label = "";
        private bool _active;

        public string Label { get => _label; set => _label = value; }

        public bool Active { get => _active; set => _active = value; }
    }

    /// <summary>Sove hesabının girdisi: kasa kesiti ölçüleri ve boşlukları.</summary>
    public sealed class SectionInput
    {
        public long SampleCount { get; set; }
        public bool IsSymmetric { get; set; }
        public double Span { get; set; }
        public double Depth { get; set; }
        public ProfilKaynagi ProfileSource { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// Calculate reports null positions as KapanisDuzlemiCozulemedi rather than treating them
        /// as zero.
        /// </summary>
        public double? StartPosition { get; set; }
        public double? EndPosition { get; set; }
        public KapanisKaynagi ClosureSource { get; set; }
        /// <summary>
        /// Starts as an empty list; a null or empty list makes Calculate return KabukYok.
        /// </summary>
        public List<LabeledFlag> Openings { get; set; } = new List<LabeledFlag>();
    }
}
