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

        /// <summary>
        /// Deletes the file, trying again after the delay while it is held; false when it could
        /// not be deleted.
        /// </summary>
        public static bool TryDeleteFile(string path, int attempts = 1, int millisecondsDelay = 0)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    File.Delete(path);
                    return !File.Exists(path);
                }
                catch (System.Exception e) when (e is IOException or System.UnauthorizedAccessException)
                {
                    if (attempt >= attempts)
                    {
                        return false;
                    }
                    System.Threading.Thread.Sleep(millisecondsDelay);
                }
            }
        }
    }
}
