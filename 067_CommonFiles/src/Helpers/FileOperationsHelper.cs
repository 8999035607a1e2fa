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
