using System;

namespace Common.Filters.Helpers
{
    /// <summary>
    /// Math of the tone curve's gamma handle.
    /// </summary>
    public static class SplineHelper
    {
        /// <summary>
        /// The exponent that moves the middle of the span to the handle's relative position bend
        /// (0 to 1, exclusive): 0.5 gives 1, so a centred handle leaves the curve as it is.
        /// </summary>
        public static double PowerFunction(double bend)
        {
            return Math.Log(bend) / Math.Log(0.5d);
        }
    }
}
