using System.Diagnostics;

namespace Common.Infrastructure.Common.ProcessHelper
{
    /// <summary>
    /// Opens a file or a folder with the program the system gives it (a folder in the file
    /// browser).
    /// </summary>
    public static class ProcessHelper
    {
        public static Process Start(string path, bool useShellExecute)
        {
            return Process.Start(new ProcessStartInfo(path) { UseShellExecute = useShellExecute });
        }
    }
}
