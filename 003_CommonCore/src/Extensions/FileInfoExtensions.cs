using System;
using System.IO;
using System.IO.Abstractions;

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

        /// <summary>
        /// Copies the file to the destination's path, replacing nothing; the copy is returned.
        /// </summary>
        public static IFileInfo CopyTo(this IFileInfo file, IFileInfo destination)
        {
            return file.CopyTo(destination.FullName);
        }

        public static void SetCreationTime(this IFileInfo file, DateTime creationTime)
        {
            file.CreationTime = creationTime;
        }
    }
}
