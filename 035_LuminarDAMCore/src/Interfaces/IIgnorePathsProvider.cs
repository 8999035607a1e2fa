using System.Collections.Generic;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The paths that the watching of the catalogue's folders passes over: the files the program
    /// writes itself while it writes them, and the open catalogue's own files.
    /// </summary>
    public interface IIgnorePathsProvider
    {
        void LockPaths(IEnumerable<string> paths);

        void UnlockPaths(IEnumerable<string> paths);

        /// <summary>
        /// Whether the path is passed over: it, or a folder it lies in, is locked.
        /// </summary>
        bool IsIgnored(string path);
    }
}
