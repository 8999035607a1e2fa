using System.IO;

namespace Common.Core.Extensions
{
    public static class FileInfoExtensions
    {
        /// <summary>
        /// Copies the file into destination under its own name, replacing a file of that name.
        /// </summary>
        public static FileInfo CopyTo(this FileInfo file, DirectoryInfo destination)
        {
            return file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
        }
    }
}
