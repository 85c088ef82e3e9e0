/*
 * Turns one SectionInput into a SectionResult holding strips for each opening. Calculate copies
 * the input's source fields and sample count, then runs ordered guards, each setting a SoveRet
 * code and returning early: missing profile, non-positive dimensions, unresolved closure or
 * missing positions, end before start, and no openings. Both positions are clamped into the
 * thickness. Each opening then gets one strip length, taken either from the clamped start or from
 * the thickness remaining past the clamped end. SectionMath is a separate helper that picks an
 * extent by side; Calculate does not call it.
 */
using System;
using TelbeMex.Core.Sove;

namespace Estimating
{
    /// <summary>
    /// Sove hesabı — kasa kesitindeki her boşluk için sol/sağ yan, lento altı ve
    /// (simetrik değilse) denizlik üstü şeritlerini üretir.
    /// </summary>
    public static class SectionCalculator
    {
        /// <summary>Şerit boyu toleransı.</summary>
        public const double Tolerance = 0.0005;

        public static SectionResult Calculate(SectionInput kasa)
        {
            var sonuc = new SectionResult();
            if (kasa == null)
            {
                sonuc.Result = SoveRet.OlcuGecersiz;
                return sonuc;
            }

            // Source fields are copied before validation, so even a rejected result reports where
            // its measurements came from; a null input returns before this point with defaults.
            sonuc.SampleCount = kasa.SampleCount;
            sonuc.ProfileSource = kasa.ProfileSource;
            sonuc.ClosureSource = kasa.ClosureSource;
            sonuc.UsesMidPlane = kasa.ProfileSource == ProfilKaynagi.Nominal
                || kasa.ClosureSource == KapanisKaynagi.OrtaDuzlem;

            if (kasa.ProfileSource == ProfilKaynagi.Yok)
            {
                sonuc.Result = SoveRet.ProfilOlcusuYok;
                return sonuc;
            }

            // Span, depth and thickness must all be strictly positive; zero counts as invalid.
            if (kasa.Span <= 0 || kasa.Depth <= 0 || kasa.Thickness <= 0)
            {
                sonuc.Result = SoveRet.OlcuGecersiz;
                return sonuc;
            }

            if (kasa.ClosureSource == KapanisKaynagi.Cozulemedi || !kasa.StartPosition.HasValue
                || !kasa.EndPosition.HasValue)
            {
                sonuc.Result = SoveRet.KapanisDuzlemiCozulemedi;
                return sonuc;
            }

            double dayanak = kasa.StartPosition.Value;
            double kapanisZ = kasa.EndPosition.Value;

            // Equal start and end are accepted; only an end before the start is rejected.
            if (kapanisZ < dayanak)
            {
                sonuc.Result = SoveRet.KapanisKonumuGecersiz;
                return sonuc;
            }

            // Both positions are clamped into [0, Thickness]: with Thickness 0.2, a start of -0.05
            // becomes 0 and an end of 0.35 becomes 0.2.
            double baslangic = Math.Max(0.0, Math.Min(dayanak, kasa.Thickness));
            double bitis = Math.Max(0.0, Math.Min(kapanisZ, kasa.Thickness));

            // This check runs after all measurement checks, so an empty or null list returns
            // KabukYok with no strips.
            if (kasa.Openings == null || kasa.Openings.Count == 0)
            {
                sonuc.Result = SoveRet.KabukYok;
                return sonuc;
            }

            foreach (var kenar in kasa.Openings)
            {
                // Active openings use the clamped start as length, and inactive ones use the
                // thickness left beyond the clamped end. Example: Thickness 0.2, start 0.05 and
                // end 0.15 give 0.05 for active and 0.2 - 0.15 = 0.05 for inactive openings, while
                // an end of 0.2 gives 0 for inactive ones.
                double seritBoyu = kenar.Active ? baslangic : kasa.Thickness - bitis;

                // Lengths under 0.0005 are skipped, so an opening whose length clamps to zero adds
                // no strips.
                if (seritBoyu < Tolerance)
                {
                    continue;
                }

                // Side strips use Depth as width and the lintel strip uses Span, all with the same
                // length. A fourth Span-wide strip is added only for non-symmetric sections, so
                // each kept opening yields three or four strips.
                SeritEkle(sonuc, kenar.Label, SoveKenari.SolYan, kasa.Depth, seritBoyu);
                SeritEkle(sonuc, kenar.Label, SoveKenari.SagYan, kasa.Depth, seritBoyu);
                SeritEkle(sonuc, kenar.Label, SoveKenari.LentoAlti, kasa.Span, seritBoyu);
                if (!kasa.IsSymmetric)
                {
                    SeritEkle(sonuc, kenar.Label, SoveKenari.DenizlikUstu, kasa.Span, seritBoyu);
                }
            }

            // Reached only after every guard passed; if the tolerance skipped every opening, the
            // result is KasaTamKapatiyor with an empty strip list.
            if (sonuc.Strips.Count == 0)
            {
                sonuc.Result = SoveRet.KasaTamKapatiyor;
            }

            return sonuc;
        }

        private static void SeritEkle(SectionResult sonuc, string ad, SoveKenari taraf, double genislik, double uzunluk)
        {
            sonuc.Strips.Add(new Strip
            {
                Name = ad,
                Side = taraf,
                Width = genislik,
                Length = uzunluk
            });
        }
    }

    /// <summary>Şerit tarafına göre uç konumu.</summary>
    public static class SectionMath
    {
        /// <summary>
        /// LentoAlti ignores the position and returns lento, DenizlikUstu offsets the position by
        /// kayma, and every other side returns the position unchanged; e.g. position 1.0 with kayma
        /// 0.1 gives 1.1 for DenizlikUstu.
        /// </summary>
        public static double ResolveExtent(SoveKenari taraf, double konum, double lento, double kayma)
        {
            switch (taraf)
            {
                case SoveKenari.LentoAlti:
                    return lento;
                case SoveKenari.DenizlikUstu:
                    return konum + kayma;
                default:
                    return konum;
            }
        }
    }
}
