using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Core.Helpers
{
    /// <summary>
    /// Small conversions shared by the editor core.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// Shows the file selected in its folder.
        /// </summary>
        public static void ShowInExplorer(string filePath)
        {
            global::Common.Files.Helpers.FileSystemHelper.FileSelect(filePath);
        }

        /// <summary>
        /// Reads a size written as its width and height, such as "{1920, 1080}"; Size.Empty when the text
        /// holds no two numbers.
        /// </summary>
        public static Size ParseSizeFromString(this string text)
        {
            var numbers = Regex.Matches(text ?? string.Empty, @"-?\d+(\.\d+)?");
            if (numbers.Count < 2)
            {
                return Size.Empty;
            }

            return new Size(
                (int)double.Parse(numbers[0].Value, CultureInfo.InvariantCulture),
                (int)double.Parse(numbers[1].Value, CultureInfo.InvariantCulture));
        }
    }
}
