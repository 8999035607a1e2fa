using System;
using System.IO;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Files.Helpers
{
    public static class DirectoryOperationsHelper
    {
        /// <summary>
        /// Creates the folder if it is missing; false, with the error logged, when it can't be made.
        /// </summary>
        public static bool CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                Log.Error($"Cannot create directory {path}", e);
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with all it holds; a failure is logged, not thrown.
        /// </summary>
        public static void SafeDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                Log.Warning($"Cannot delete directory {path}", e);
            }
        }
    }
}
