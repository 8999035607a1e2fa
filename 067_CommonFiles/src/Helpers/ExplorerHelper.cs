using System.Diagnostics;
using System.IO;
using System.Linq;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Files.Helpers
{
    /// <summary>
    /// Shows files in the system's file explorer.
    /// </summary>
    public static class ExplorerHelper
    {
        /// <summary>
        /// Opens the folder with the first of the files selected, or the folder alone when there is none.
        /// </summary>
        public static void OpenFolderAndSelectFiles(string folderPath, string[] fileNames)
        {
            var fileName = fileNames?.FirstOrDefault();
            var arguments = string.IsNullOrEmpty(fileName)
                ? $"\"{folderPath}\""
                : $"/select,\"{Path.Combine(folderPath, fileName)}\"";
            try
            {
                Process.Start(new ProcessStartInfo("explorer.exe", arguments) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
