/*
 * Keeps a set of full, normalised directory paths, each with a lock count, and answers whether a
 * given path falls under one of them. Paths are compared without regard to case, and a path stays
 * ignored until it has been unlocked as many times as it was locked. A path is ignored when it
 * equals a locked path or lies beneath one. The catalogue helpers lock and unlock the directory
 * that contains the catalogue file. All access to the dictionary happens under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The paths that the watching of the catalogue's folders passes over. A path locked more than
    /// once is passed over until it is unlocked as often; the open catalogue's folder is passed
    /// over while it is open.
    /// </summary>
    public class IgnorePathsProvider : IIgnorePathsProvider
    {
        private readonly Dictionary<string, int> _lockedPaths = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public void LockPaths(IEnumerable<string> paths)
        {
            lock (_lockedPaths)
            {
                foreach (string path in paths.Select(Normalize))
                {
                    // The first lock stores 1 and each further lock adds one, so locking the same
                    // path twice leaves 2.
                    _lockedPaths[path] = _lockedPaths.TryGetValue(path, out int count) ? count + 1 : 1;
                }
            }
        }

        public void UnlockPaths(IEnumerable<string> paths)
        {
            lock (_lockedPaths)
            {
                foreach (string path in paths.Select(Normalize))
                {
                    // Unlocking a path that was never locked does nothing. The entry is removed
                    // instead of being set to zero, so a stored count is never below one.
                    if (_lockedPaths.TryGetValue(path, out int count))
                    {
                        if (count > 1)
                        {
                            _lockedPaths[path] = count - 1;
                        }
                        else
                        {
                            _lockedPaths.Remove(path);
                        }
                    }
                }
            }
        }

        public bool IsIgnored(string path)
        {
            string normalized = Normalize(path);
            lock (_lockedPaths)
            {
                // Matches the path itself or any path beneath it: with C:\Photos locked,
                // C:\Photos\a.jpg is ignored but C:\PhotosOld is not, because the prefix must be
                // followed by a separator.
                return _lockedPaths.Keys.Any(x => string.Equals(x, normalized, StringComparison.OrdinalIgnoreCase)
                                                   || normalized.StartsWith(x + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The folder of the catalogue opened is passed over.
        /// </summary>
        public void UpdateIgnorePathsByCatalogPath(string catalogFilePath)
        {
            if (!string.IsNullOrEmpty(catalogFilePath))
            {
                LockPaths(new[] { Path.GetDirectoryName(Path.GetFullPath(catalogFilePath)) });
            }
        }

        public void RemoveFromIgnorePaths(string catalogFilePath)
        {
            if (!string.IsNullOrEmpty(catalogFilePath))
            {
                UnlockPaths(new[] { Path.GetDirectoryName(Path.GetFullPath(catalogFilePath)) });
            }
        }

        private static string Normalize(string path)
        {
            // Full path with trailing separators removed, so "C:\Photos\" and "C:\Photos" share
            // one entry.
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
