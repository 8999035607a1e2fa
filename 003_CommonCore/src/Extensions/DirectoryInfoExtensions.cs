using System;
using System.IO;
using System.IO.Abstractions;

namespace Common.Core.Extensions
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Copies what the folder holds into destination, replacing files of the same name; with
        /// copySubDirs its subfolders too. Files named in excludedFiles are left out.
        /// </summary>
        public static void CopyTo(this DirectoryInfo source, DirectoryInfo destination, bool copySubDirs, string[] excludedFiles)
        {
            destination.Create();

            foreach (var file in source.GetFiles())
            {
                if (excludedFiles == null || Array.IndexOf(excludedFiles, file.Name) < 0)
                {
                    file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
                }
            }

            if (copySubDirs)
            {
                foreach (var directory in source.GetDirectories())
                {
                    directory.CopyTo(destination.CreateSubdirectory(directory.Name), true, excludedFiles);
                }
            }
        }
    
        /// <summary>
        /// Copies what the folder holds into destination, replacing files of the same name; with
        /// copySubDirs its subfolders too.
        /// </summary>
        public static void CopyTo(this IDirectoryInfo source, IDirectoryInfo destination, bool copySubDirs)
        {
            destination.Create();

            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
            }

            if (copySubDirs)
            {
                foreach (var directory in source.GetDirectories())
                {
                    directory.CopyTo(destination.CreateSubdirectory(directory.Name), true);
                }
            }
        }
    }
}
