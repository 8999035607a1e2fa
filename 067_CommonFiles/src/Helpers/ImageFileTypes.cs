using System;
using System.IO;
using System.Linq;

namespace Common.Files.Helpers
{
    /// <summary>
    /// The image files the program opens, known by their extensions.
    /// </summary>
    public static class ImageFileTypes
    {
        private static readonly string[] RawExtensions =
        {
            ".3fr", ".arw", ".cr2", ".cr3", ".crw", ".dcr", ".dng", ".erf", ".iiq", ".k25", ".kdc", ".mef", ".mos", ".mrw",
            ".nef", ".nrw", ".orf", ".pef", ".raf", ".raw", ".rw2", ".rwl", ".sr2", ".srf", ".srw", ".x3f"
        };

        private static readonly string[] ImageExtensions =
        {
            ".jpg", ".jpeg", ".jpe", ".png", ".tif", ".tiff", ".bmp", ".gif", ".psd", ".heic", ".heif", ".jp2", ".webp"
        };

        /// <summary>
        /// Whether the file's extension is that of an image the program opens.
        /// </summary>
        public static bool CheckFileName(string fileName)
        {
            var extension = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            return IsRawExtension(extension) || ImageExtensions.Contains(extension);
        }

        /// <summary>
        /// Whether the extension, with its dot, is that of a camera raw file.
        /// </summary>
        public static bool IsRawExtension(string extension)
        {
            return extension != null && RawExtensions.Contains(extension.ToLowerInvariant());
        }
    }
}
