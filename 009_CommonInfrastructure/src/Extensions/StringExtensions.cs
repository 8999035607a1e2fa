using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Pack URI of a resource file compiled into the assembly of this name.
        /// </summary>
        public static string GetResourcePath(this string assemblyName, string folder, string fileName)
        {
            return $"pack://application:,,,/{assemblyName};component/{folder}/{fileName}";
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The text itself, or null when it is empty.
        /// </summary>
        public static string OrNullIfEmpty(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// The tool kind a document or preset names by this identifier; the default kind for a name
        /// that is none.
        /// </summary>
        public static FilterType ToFilterType(this string value)
        {
            return System.Enum.TryParse(value, out FilterType filterType) ? filterType : default;
        }

        /// <summary>
        /// The tool kind a filter names under any of its names (a filter of several names, such as
        /// DEVELOP and Develop, gives only one of them as its text).
        /// </summary>
        public static FilterType ToFilterType(this Enums.Filters filter)
        {
            foreach (var name in System.Enum.GetNames(typeof(Enums.Filters)))
            {
                if (System.Enum.Parse<Enums.Filters>(name) == filter && name.ToFilterType() != FilterType.Unknown)
                {
                    return name.ToFilterType();
                }
            }

            return default;
        }
    }
}
