using System.IO;
using System.Linq;

namespace Common.Core.Helpers.OperationsHelper
{
    /// <summary>
    /// Names given by the user, made fit to name files.
    /// </summary>
    public static class NamingHelper
    {
        /// <summary>
        /// Replaces each character a file name cannot hold with an underscore.
        /// </summary>
        public static string ReplaceIllegalChartersInPresetName(this string name)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
