using System;
using System.IO;

namespace Common.Files.Export
{
    /// <summary>
    /// Resolves the path of a signature image.
    /// </summary>
    public static class SignatureImagePathHelper
    {
        /// <summary>
        /// A relative path is taken as relative to the default signatures folder; an empty one stays empty.
        /// </summary>
        public static string ToAbsolute(string imagePath, string defaultFolderPath)
        {
            if (string.IsNullOrEmpty(imagePath) || Path.IsPathRooted(imagePath) || string.IsNullOrEmpty(defaultFolderPath))
            {
                return imagePath;
            }

            return Path.Combine(defaultFolderPath, imagePath);
        }

        /// <summary>
        /// Whether the image lies in the folder (or one of its subfolders).
        /// </summary>
        public static bool IsInFolder(string imagePath, string folderPath)
        {
            if (string.IsNullOrEmpty(imagePath) || string.IsNullOrEmpty(folderPath))
            {
                return false;
            }

            var folder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folderPath)) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(imagePath).StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
