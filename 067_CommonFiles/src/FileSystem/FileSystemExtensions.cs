using System.IO.Abstractions;
using System.Threading.Tasks;

namespace Common.Files.FileSystem
{
    /// <summary>
    /// Helpers over the file system abstractions.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// The file of that name inside the directory (it need not exist).
        /// </summary>
        public static IFileInfo GetFile(this IDirectoryInfo directory, string fileName)
        {
            return directory.FileSystem.FileInfo.New(directory.FileSystem.Path.Combine(directory.FullName, fileName));
        }

        public static Task<string> ReadAllTextAsync(this IFileInfo file)
        {
            return file.FileSystem.File.ReadAllTextAsync(file.FullName);
        }
    }
}
