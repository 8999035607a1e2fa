using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Common.Files.Helpers
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Opens the file's folder in the Windows file manager with the file selected.
        /// </summary>
        public static void FileSelect(string filePath)
        {
            Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
        }

        /// <summary>
        /// Copies the file into the folder (made if missing) and gives the copy's path; a file of
        /// that name already there is kept and its path given. Empty when the copy fails.
        /// </summary>
        public static string CopyFile(string filePath, string destinationDirectory)
        {
            try
            {
                CreateDirectoryIfNotExists(destinationDirectory);
                var destination = Path.Combine(destinationDirectory, Path.GetFileName(filePath));
                if (!File.Exists(destination))
                {
                    File.Copy(filePath, destination);
                }

                return destination;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The path in the form that passes the old limit on a path's length (\\?\ before it).
        /// </summary>
        public static string GetLongPath(string path)
        {
            return string.IsNullOrEmpty(path) || !OperatingSystem.IsWindows() || path.StartsWith(@"\\?\") ? path : @"\\?\" + Path.GetFullPath(path);
        }

        public static void DeleteFileIfExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public static void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>
        /// Whether a file can be written in the folder: a file is written there and deleted. A
        /// failure gives false, or is thrown when asked.
        /// </summary>
        public static bool IsDirectoryWritable(string directoryPath, bool throwOnError)
        {
            try
            {
                var probePath = Path.Combine(directoryPath, Path.GetRandomFileName());
                using (File.Create(probePath, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception) when (!throwOnError)
            {
                return false;
            }
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Copies the folder's files, and with copySubDirs its sub-folders, leaving out the files and
        /// the sub-folders named in the exclusion lists (null for none).
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs,
            string[] excludedFiles, string[] excludedFolders, bool overwrite)
        {
            var source = new DirectoryInfo(sourceDirName);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException($"Source directory does not exist: {sourceDirName}");
            }

            Directory.CreateDirectory(destDirName);

            foreach (var file in source.GetFiles())
            {
                if (excludedFiles?.Contains(file.Name) == true)
                {
                    continue;
                }

                file.CopyTo(Path.Combine(destDirName, file.Name), overwrite);
            }

            if (!copySubDirs)
            {
                return;
            }

            foreach (var directory in source.GetDirectories())
            {
                if (excludedFolders?.Contains(directory.Name) == true)
                {
                    continue;
                }

                DirectoryCopy(directory.FullName, Path.Combine(destDirName, directory.Name), true, excludedFiles, excludedFolders, overwrite);
            }
        }

        /// <summary>
        /// Copies the folder with its sub-folders, leaving out the files whose copies would land on
        /// the given paths (null for none).
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, string[] excludedDestinationFiles, bool overwrite)
        {
            var excluded = excludedDestinationFiles?.Select(Path.GetFullPath).ToArray();
            var source = new DirectoryInfo(sourceDirName);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException($"Source directory does not exist: {sourceDirName}");
            }

            Directory.CreateDirectory(destDirName);
            foreach (var file in source.GetFiles())
            {
                var destination = Path.Combine(destDirName, file.Name);
                if (excluded?.Contains(Path.GetFullPath(destination)) != true)
                {
                    file.CopyTo(destination, overwrite);
                }
            }

            foreach (var directory in source.GetDirectories())
            {
                DirectoryCopy(directory.FullName, Path.Combine(destDirName, directory.Name), excludedDestinationFiles, overwrite);
            }
        }
    }
}
