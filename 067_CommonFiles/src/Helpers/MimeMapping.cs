/*
 * Maps a file's extension, ignoring case, to a fixed image media type; null paths and missing or
 * unknown extensions give application/octet-stream.
 */
using System.IO;

namespace Common.Files.Helpers
{
    /// <summary>
    /// The media type of a file, by its extension.
    /// </summary>
    public static class MimeMapping
    {
        public static string GetMimeType(string filePath)
        {
            // "IMG.JPEG" gives ".jpeg" after lowering, so image/jpeg; a null path becomes an empty
            // string and yields no extension.
            return Path.GetExtension(filePath ?? string.Empty).ToLowerInvariant() switch
            {
                ".jpg" or ".jpeg" or ".jpe" => "image/jpeg",
                ".png" => "image/png",
                ".tif" or ".tiff" => "image/tiff",
                ".bmp" => "image/bmp",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".heic" => "image/heic",
                ".heif" => "image/heif",
                _ => "application/octet-stream"
            };
        }
    }
}
