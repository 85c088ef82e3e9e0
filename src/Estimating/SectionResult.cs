/*
 * Holds the output of SectionCalculator.Calculate: a status code, the source fields and sample
 * count copied from the input, and the strips produced. Strip.Area and TotalArea are computed on
 * every read, so changing a strip's width or length updates both.
 */
using System.Collections.Generic;
using TelbeMex.Core.Sove;

namespace Estimating
{
    /// <summary>Sove hesabında üretilen tek bir şerit.</summary>
    public sealed class Strip
    {
        public string Name { get; set; } = "";
        public SoveKenari Side { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }

        /// <summary>
        /// Width times length; e.g. a side strip 0.6 wide and 0.05 long gives 0.03.
        /// </summary>
        public double Area => Width * Length;
    }

    /// <summary>Sove hesabının sonucu.</summary>
    public sealed class SectionResult
    {
        public long SampleCount { get; set; }
        public ProfilKaynagi ProfileSource { get; set; }
        public KapanisKaynagi ClosureSource { get; set; }
        public bool UsesMidPlane { get; set; }
        public SoveRet Result { get; set; }
        public List<Strip> Strips { get; set; } = new List<Strip>();

        public bool IsEmpty => Result == SoveRet.Yok;

        /// <summary>Tüm şeritlerin toplam alanı.</summary>
        public double TotalArea
        {
            get
            {
                // An empty strip list gives 0.0.
                double toplam = 0.0;
                foreach (Strip serit in Strips)
                {
                    toplam += serit.Area;
                }
                return toplam;
            }
        }
    }
}
