using System;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Files.FileSystem
{
    /// <summary>
    /// Helpers over the file system abstractions.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// The file of that name inside the directory; null when the directory is null or holds no
        /// such file.
        /// </summary>
        public static IFileInfo GetFile(this IDirectoryInfo directory, string fileName)
        {
            if (directory == null)
            {
                return null;
            }

            var file = directory.FileSystem.FileInfo.New(directory.FileSystem.Path.Combine(directory.FullName, fileName));
            return file.Exists ? file : null;
        }

        /// <summary>
        /// The folder of that name inside the directory; null when the directory is null or holds
        /// no such folder.
        /// </summary>
        public static IDirectoryInfo GetChildDir(this IDirectoryInfo directory, string name)
        {
            if (directory == null)
            {
                return null;
            }

            var child = directory.FileSystem.DirectoryInfo.New(directory.FileSystem.Path.Combine(directory.FullName, name));
            return child.Exists ? child : null;
        }

        /// <summary>
        /// Deletes the folder with what it holds; a failure is logged, not thrown.
        /// </summary>
        public static void SafeDelete(this IDirectoryInfo directory)
        {
            try
            {
                directory.Refresh();
                if (directory.Exists)
                {
                    directory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Could not delete {directory.FullName}", ex);
            }
        }

        /// <summary>
        /// Deletes the folder only when it holds nothing.
        /// </summary>
        public static void SafeDeleteIfEmpty(this IDirectoryInfo directory)
        {
            directory.Refresh();
            if (directory.Exists && !directory.EnumerateFileSystemInfos().Any())
            {
                directory.SafeDelete();
            }
        }

        /// <summary>
        /// Deletes each folder inside the directory that holds nothing.
        /// </summary>
        public static void SafeDeleteEmptySubDirectories(this IDirectoryInfo directory)
        {
            directory.Refresh();
            if (!directory.Exists)
            {
                return;
            }

            foreach (var child in directory.GetDirectories())
            {
                child.SafeDeleteIfEmpty();
            }
        }

        /// <summary>
        /// Moves the file into the folder under its name; false when it could not be moved.
        /// </summary>
        public static bool TryMoveTo(this IFileInfo file, IDirectoryInfo directory)
        {
            try
            {
                file.MoveTo(directory.FileSystem.Path.Combine(directory.FullName, file.Name));
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning($"Could not move {file.FullName} to {directory.FullName}", ex);
                return false;
            }
        }

        public static Task<string> ReadAllTextAsync(this IFileInfo file)
        {
            return file.FileSystem.File.ReadAllTextAsync(file.FullName);
        }

        public static string ReadAllText(this IFileInfo file)
        {
            return file.FileSystem.File.ReadAllText(file.FullName);
        }

        /// <summary>
        /// Moves the directory into the folder under its name.
        /// </summary>
        public static void MoveTo(this IDirectoryInfo directory, IDirectoryInfo destination)
        {
            directory.MoveTo(directory.FileSystem.Path.Combine(destination.FullName, directory.Name));
        }
    }
}
