using System;
using System.Globalization;

namespace Common.Core.Helpers
{
    /// <summary>
    /// Writes a value as photographers read it: an exposure time under one second as a fraction
    /// (0.004 gives "1/250"), a longer one as its number of seconds (2.5 gives "2.5").
    /// </summary>
    public static class ValueConverterHelper
    {
        public static string ConvertDoubleToFractionString(double value)
        {
            if (value <= 0 || value >= 1)
            {
                return value.ToString("0.#", CultureInfo.InvariantCulture);
            }

            return "1/" + Math.Round(1 / value).ToString(CultureInfo.InvariantCulture);
        }
    }
}
