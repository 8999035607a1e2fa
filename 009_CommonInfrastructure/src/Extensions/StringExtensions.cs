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
    }
}
