using System.IO;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// Where the processed images go, and the suffix added to their original names.
    /// </summary>
    public class NamingSettings
    {
        public string ExportDirectory { get; set; }

        public string Suffix { get; set; } = string.Empty;

        /// <summary>
        /// The output file of a source file: its name with the suffix and the new extension, in
        /// the export directory.
        /// </summary>
        public string GetFilePath(string sourceFile, string extension)
        {
            return Path.Combine(ExportDirectory ?? string.Empty, Path.GetFileNameWithoutExtension(sourceFile) + Suffix + extension);
        }
    }
}
