/*
 * Widens a lower/upper pair by a fixed offset, except where a bound already lies within a
 * tolerance of its reference value.
 */
namespace Estimating {
    public static class Tolerance {
        public const double DefaultFactor = 0.5;
        /// <summary>
        /// A negative tolerance is treated as 0, so only an exact match stays unshifted. A NaN
        /// difference fails the &lt;= test and returns the offset. For example, value 9, reference
        /// 10 and tolerance 0.5 give the offset.
        /// </summary>
        public static double DeadbandOffset(double value, double reference, double offset, double tolerance) {
            if ((tolerance < 0)) {
                tolerance = 0;
            }
            if (!(global::System.Math.Abs((value - reference)) <= tolerance)) {
                return offset;
            }
            return 0;
        }
        /// <summary>
        /// With offset 1 and tolerance 0.5, a lower bound of 9.8 against reference 10 stays at 9.8,
        /// while an upper bound of 12 against reference 10 becomes 13.
        /// </summary>
        public static void ApplyDeadband(ref double lower, ref double upper, double lowerReference, double upperReference, double offset, double tolerance) {
            lower -= DeadbandOffset(lower, lowerReference, offset, tolerance);
            upper += DeadbandOffset(upper, upperReference, offset, tolerance);
        }
    }
}
