/*
 * Turns the user's plaster settings into one area-deduction rule. FromSettings switches on the
 * chosen measurement rule. It fills fixed thresholds and a source note for the two standard rules.
 * For the free rule it copies the user's values after clamping them. Every other case falls back
 * to the Turkish rule with no area threshold.
 */
using System;
using TelbeMex.Core.Config;

namespace Estimating
{
    public sealed class MeasurementRule
    {
        public const string TurkishSourceNote = "ÇŞB Birim Fiyat Tarifi, sıva pozları (15.280.xxxx) — ölçü";
        public const string NrmSourceNote = "RICS NRM2 (2013), 3.3.2(2) & Section 28";
        public const string DinSourceNote = "DIN 18350:2019-09 (VOB/C), 5.2.3 & 5.3.1";

        public OlcumKurali Rule { get; set; }

        public double AreaThresholdM2 { get; set; }

        public double PartialLowerM2 { get; set; }

        public double PartialUpperM2 { get; set; }

        public double PartialRatio { get; set; }

        public bool DropsAtEdges { get; set; }

        public string SourceNote { get; set; } = "";

        /// <summary>
        /// True only when both the threshold and the partial ratio are zero or below. This holds
        /// for the Turkish fallback and for a free rule left at its zero defaults. Nrm2 (threshold
        /// 1.0) and DIN (threshold 2.5) are false.
        /// </summary>
        public bool HasNoAreaLimits
        {
            get
            {
                return AreaThresholdM2 <= 0.0 && PartialRatio <= 0.0;
            }
        }

        public static MeasurementRule FromSettings(SivaAyarlari ayarlar)
        {
            // Null settings select the Turkish rule.
            OlcumKurali olcumKurali = ayarlar?.OlcumKurali ?? OlcumKurali.Turkiye;
            switch (olcumKurali)
            {
                case OlcumKurali.Nrm2:
                    {
                        return new MeasurementRule
                        {
                            Rule = olcumKurali,
                            AreaThresholdM2 = 1.0,
                            DropsAtEdges = true,
                            SourceNote = NrmSourceNote
                        };
                    }
                case OlcumKurali.Din18350:
                    {
                        return new MeasurementRule
                        {
                            Rule = olcumKurali,
                            AreaThresholdM2 = 2.5,
                            DropsAtEdges = false,
                            SourceNote = DinSourceNote
                        };
                    }
                // The free rule can be built only from non-null settings. Null settings here are
                // impossible anyway, because null already resolves to Turkiye above; the check
                // only guards the property reads.
                case OlcumKurali.Serbest:
                    if (ayarlar != null)
                    {
                        return new MeasurementRule
                        {
                            Rule = olcumKurali,
                            AreaThresholdM2 = Math.Max(0.0, ayarlar.SerbestEsikM2),
                            PartialLowerM2 = Math.Max(0.0, ayarlar.SerbestKismiAltM2),
                            PartialUpperM2 = Math.Max(0.0, ayarlar.SerbestKismiUstM2),
                            PartialRatio = Math.Max(0.0, Math.Min(1.0, ayarlar.SerbestKismiOran)),
                            DropsAtEdges = ayarlar.SerbestKenardakiDusulur,
                            SourceNote = ""
                        };
                    }
                    // Leaving the switch drops through to the Turkish default below. Any enum
                    // value not listed also lands there.
                    break;
            }
            return new MeasurementRule
            {
                Rule = OlcumKurali.Turkiye,
                AreaThresholdM2 = 0.0,
                DropsAtEdges = true,
                SourceNote = TurkishSourceNote
            };
        }
    }
}
