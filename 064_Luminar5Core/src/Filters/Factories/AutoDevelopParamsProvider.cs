using System.Collections.Generic;

namespace Luminar5.Core.Filters.Factories
{
    /// <summary>
    /// The develop tool's parameters that the automatic develop sets: a manual change of one of
    /// them turns the automatic develop button off.
    /// </summary>
    internal static class AutoDevelopParamsProvider
    {
        private static readonly string[] Params =
        {
            "Temperature", "Tint", "Exposure", "Contrast", "Highlights", "Shadows", "Whites", "Blacks"
        };

        public static IReadOnlyCollection<string> GetParamsList()
        {
            return Params;
        }
    }
}
