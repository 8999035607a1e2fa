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
    }
}
