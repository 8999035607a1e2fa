using System.Collections.Generic;
using System.IO;

namespace Common.Infrastructure.Common.Document
{
    /// <summary>
    /// Reads the files of a document's cache.
    /// </summary>
    public static class LoadDocumentHelper
    {
        /// <summary>
        /// The file's bytes, or null when it does not exist.
        /// </summary>
        public static List<byte> ReadFile(string path)
        {
            return File.Exists(path) ? new List<byte>(File.ReadAllBytes(path)) : null;
        }
    }
}
