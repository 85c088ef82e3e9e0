/*
 * Finds, to limited precision, where a boolean test on a number switches between true and false.
 * FindBoundary steps outward from a start value in fixed increments until it brackets the switch.
 * It then hands the bracket to Bisect, which halves it a fixed number of times.
 */
using System;

namespace Estimating {
    public static class RootFinder {
        public const int DefaultIterations = 5;
        /// <summary>
        /// inside is only ever replaced by a midpoint that passes, so the result satisfies the
        /// condition whenever the initial inside did. Each iteration halves the bracket: a width of
        /// 1 after five iterations leaves 1/32 = 0.03125. Zero or negative iterations return inside
        /// unchanged.
        /// </summary>
        public static double Bisect(global::System.Func<double, bool> condition, double inside, double outside, int iterations = DefaultIterations) {
            if ((condition == null)) {
                return inside;
            }
            for (int iteration = 0; (iteration < iterations); iteration++) {
                double middle = ((inside + outside) / 2.0);
                if (condition.Invoke(middle)) {
                    inside = middle;
                }
                else {
                    outside = middle;
                }
            }
            return inside;
        }
        /// <summary>
        /// If start passes, the search walks against direction to the first failing point;
        /// otherwise it walks along direction to the first passing point. For example, start 0,
        /// direction 1, step 1 and x &gt;= 2.3: 0, 1 and 2 fail and 3 passes. Bisect(3, 2) then
        /// tries 2.5, 2.25, 2.375, 2.3125 and 2.28125 and returns 2.3125.
        /// </summary>
        public static double FindBoundary(global::System.Func<double, bool> condition, double start, double direction, double range, double step, int iterations = DefaultIterations) {
            if (((((condition == null) || (direction == 0)) || (range <= 0)) || (step <= 0))) {
                return start;
            }
            if (condition.Invoke(start)) {
                // The loop runs while distance <= range, so range 10 with step 2 tests five
                // candidates. candidate + direction * step is the previous passing point, or start
                // itself on the first step.
                for (double distance = step; (distance <= range); distance += step) {
                    double candidate = (start - (direction * distance));
                    if (! condition.Invoke(candidate)) {
                        return Bisect(condition, (candidate + (direction * step)), candidate, iterations);
                    }
                }
                return start;
            }
            for (double distance = step; (distance <= range); distance += step) {
                double candidate = (start + (direction * distance));
                if (condition.Invoke(candidate)) {
                    return Bisect(condition, candidate, (candidate - (direction * step)), iterations);
                }
            }
            // bulunamadı: kök bu aralıkta işaret değiştirmiyordur
            return global::System.Double.NaN;
        }
    }
}
