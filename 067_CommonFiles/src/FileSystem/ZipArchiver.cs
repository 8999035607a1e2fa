/*
 * Makes a new GUID-named folder in the temp path, copies every entry of the archive into it
 * through the abstract file system, and returns it wrapped in a TemporaryDirectory. That wrapper's
 * Dispose deletes the whole tree, so the caller owns it and must dispose it. If unpacking fails,
 * the partial folder is deleted before the exception is rethrown.
 */
using System;
using System.IO.Abstractions;
using System.IO.Compression;

namespace Common.Files.FileSystem
{
    /// <summary>
    /// Unpacks zip archives into folders under the system's temporary folder.
    /// </summary>
    public class ZipArchiver : IArchiver
    {
        private readonly IFileSystem _fileSystem;

        public ZipArchiver(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public IDisposableDirectoryInfo ExtractToTempDirectory(string archivePath)
        {
            // A fresh GUID keeps concurrent extractions in separate folders.
            var path = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString());
            var directory = _fileSystem.Directory.CreateDirectory(path);
            try
            {
                using var stream = _fileSystem.File.OpenRead(archivePath);
                using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
                foreach (var entry in archive.Entries)
                {
                    // GetFullPath resolves ".." segments, so an entry named "../x.txt" resolves to
                    // the temp folder's parent and the check below sees that.
                    var target = _fileSystem.Path.GetFullPath(_fileSystem.Path.Combine(directory.FullName, entry.FullName));
                    // An entry that would land outside the folder is not unpacked.
                    if (!target.StartsWith(directory.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // An entry with an empty Name is a folder entry, whose full name ends in a
                    // slash, so only the folder is made.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        _fileSystem.Directory.CreateDirectory(target);
                        continue;
                    }

                    // Parent folders are created here because an archive may omit folder entries
                    // or list them after their files.
                    _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(target));
                    using var source = entry.Open();
                    // File.Create overwrites, so when two entries share a path the later one wins.
                    using var destination = _fileSystem.File.Create(target);
                    source.CopyTo(destination);
                }
            }
            catch
            {
                // Deletes the partial folder, and the bare throw keeps the original exception and
                // stack.
                directory.Delete(true);
                throw;
            }

            return new TemporaryDirectory(directory);
        }

        private sealed class TemporaryDirectory : IDisposableDirectoryInfo
        {
            public TemporaryDirectory(IDirectoryInfo directoryInfo)
            {
                DirectoryInfo = directoryInfo;
            }

            public IDirectoryInfo DirectoryInfo { get; }

            public void Dispose()
            {
                // Refresh updates the cached Exists, so a folder already removed is not deleted
                // again and a second Dispose does nothing.
                DirectoryInfo.Refresh();
                if (DirectoryInfo.Exists)
                {
                    DirectoryInfo.Delete(true);
                }
            }
        }
    }
}
