using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Infrastructure.Common.Document
{
    /// <summary>
    /// Writes the files of a document's cache.
    /// </summary>
    public static class SaveDocumentHelper
    {
        /// <summary>
        /// Writes the bytes, making the folder when needed; no data writes an empty file.
        /// </summary>
        public static void WriteFile(string path, List<byte> data)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.WriteAllBytes(path, data?.ToArray() ?? Array.Empty<byte>());
        }
    }
}
