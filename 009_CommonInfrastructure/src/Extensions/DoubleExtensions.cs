using System;

namespace Common.Infrastructure.Extensions
{
    /// <summary>
    /// Comparisons of control values that allow for rounding, and a value read as on or off.
    /// </summary>
    public static class DoubleExtensions
    {
        private const double DefaultTolerance = 1e-05;

        public static bool IsCloseTo(this double value, double other, double tolerance = DefaultTolerance)
        {
            return Math.Abs(value - other) <= tolerance;
        }

        /// <summary>
        /// Two missing values are close; a missing value is not close to any number.
        /// </summary>
        public static bool IsCloseTo(this float value, float other, double tolerance = DefaultTolerance)
        {
            return ((double)value).IsCloseTo(other, tolerance);
        }

        public static bool IsCloseTo(this double? value, double? other, double tolerance = DefaultTolerance)
        {
            if (!value.HasValue || !other.HasValue)
                return value.HasValue == other.HasValue;

            return value.Value.IsCloseTo(other.Value, tolerance);
        }

        public static bool IsNotCloseTo(this double value, double other, double tolerance = DefaultTolerance)
        {
            return !value.IsCloseTo(other, tolerance);
        }

        /// <summary>
        /// A switch's value: zero is off, any other value on.
        /// </summary>
        public static bool ToBool(this double value)
        {
            return !value.IsCloseTo(0d);
        }
    }
}
