using System.IO;

namespace Common.Files.Helpers
{
    public static class FileOperationsHelper
    {
        public static bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The path itself when no file is there, else the first free one with the numbered
        /// suffix put before the extension ("a.jpg" with "_{0}" gives "a_1.jpg", "a_2.jpg", ...).
        /// </summary>
        public static string NextAvailableFilePath(string path, string suffixFormat)
        {
            var folder = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            var result = path;
            for (var number = 1; File.Exists(result); number++)
            {
                result = Path.Combine(folder, name + string.Format(suffixFormat, number) + extension);
            }

            return result;
        }
    }
}
