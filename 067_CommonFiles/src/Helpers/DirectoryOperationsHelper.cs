using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Files.Helpers
{
    public static class DirectoryOperationsHelper
    {
        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// The path itself when no folder is there, else the first free one with a number put
        /// after it ("My-4" gives "My-4 (1)", "My-4 (2)", ...).
        /// </summary>
        public static string NextAvailableDirectoryPath(string path)
        {
            var result = path;
            for (var number = 1; Directory.Exists(result); number++)
            {
                result = $"{path} ({number})";
            }

            return result;
        }

        /// <summary>
        /// The folder's own subfolders; none when the folder can't be read.
        /// </summary>
        public static string[] GetSubdirectories(string path)
        {
            try
            {
                return Directory.GetDirectories(path);
            }
            catch (Exception e)
            {
                Log.Warning($"Cannot read directory {path}", e);
                return Array.Empty<string>();
            }
        }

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
        /// A hash of what the folder holds (its files' names, sizes and times of writing), which
        /// changes when a file is added, removed or changed; null when the folder can't be read.
        /// </summary>
        public static string GetDirectoryHash(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return null;
                }

                var listing = new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories)
                    .OrderBy(file => file.FullName, StringComparer.Ordinal)
                    .Select(file => $"{file.FullName}|{file.Length}|{file.LastWriteTimeUtc.Ticks}");
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n", listing)));
                return Convert.ToHexString(hash);
            }
            catch (Exception e)
            {
                Log.Warning($"Cannot read directory {path}", e);
                return null;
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
