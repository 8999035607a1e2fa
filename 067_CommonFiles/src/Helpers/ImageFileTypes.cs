using System;
using System.Collections.Generic;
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
        /// The filter of an open dialog: the images the program opens (textures are no raw files)
        /// where they are offered, and the given document extension, each as "name|patterns".
        /// </summary>
        public static string GetExtensionFilterForOpenFileDialog(bool isTexture = false, bool withImages = true, string documentExtension = null)
        {
            var entries = new List<string>();
            if (withImages)
            {
                var extensions = isTexture ? ImageExtensions : ImageExtensions.Concat(RawExtensions);
                entries.Add("Images|" + string.Join(";", extensions.Select(x => "*" + x)));
            }

            if (!string.IsNullOrEmpty(documentExtension))
            {
                entries.Add(GetExtensionFilterForSaveDocumentDialog(documentExtension));
            }

            return string.Join("|", entries);
        }

        /// <summary>
        /// The filter of an open dialog for images of the given extensions (".png" ...).
        /// </summary>
        public static string GetExtensionsFilter(IEnumerable<string> extensions)
        {
            return "Images|" + string.Join(";", (extensions ?? Enumerable.Empty<string>()).Select(x => "*" + x));
        }

        /// <summary>
        /// The filter of an open dialog for the files of one extension.
        /// </summary>
        public static string GetExtensionFilterForOpenFileDialog(string fileExtension)
        {
            return GetExtensionFilterForOpenFileDialog(false, false, fileExtension);
        }

        /// <summary>
        /// The patterns of the images the program opens, each followed by ';' ("*.jpg;*.png;").
        /// </summary>
        public static string GetAllExtensions(bool isTexture = false)
        {
            var extensions = isTexture ? ImageExtensions : ImageExtensions.Concat(RawExtensions);
            return string.Concat(extensions.Select(x => "*" + x + ";"));
        }

        /// <summary>
        /// The filter of a dialog that saves a document of the given extension.
        /// </summary>
        public static string GetExtensionFilterForSaveDocumentDialog(string documentExtension)
        {
            return $"*{documentExtension}|*{documentExtension}";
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
