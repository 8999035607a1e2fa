using System;

namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// Conversions between the filters' controls and the values the engine measures.
    /// </summary>
    public static class FiltersHelper
    {
        /// <summary>
        /// A white balance picked from the image, in kelvin, as the temperature slider's value: the
        /// slider runs from 2000 K to 50000 K and counts in reciprocal temperature, so equal steps are
        /// equal changes in colour.
        /// </summary>
        public static double ConvertTemperatureForPickerToModel(double temperature)
        {
            const double min = 2000;
            const double max = 50000;
            var kelvin = Math.Max(min, Math.Min(max, temperature));
            return (1 / min - 1 / kelvin) / (1 / min - 1 / max) * 100;
        }
    }
}
