using System.Text.RegularExpressions;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Converters
{
    public static class FilterTypeToInstrumentNameConverter
    {
        /// <summary>
        /// The untranslated name of the tool of this kind: the words of its kind's name, e.g.
        /// "Clone Stamp" for CloneStamp.
        /// </summary>
        public static string GetInstrumentNameOriginal(FilterType filterType)
        {
            return Regex.Replace(filterType.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
