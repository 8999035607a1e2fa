using System;
using System.Collections.Generic;
using System.IO;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The black list of files the catalogue could not take (not images, or broken ones), and the
    /// documents of a folder that it can.
    /// </summary>
    public interface IFilePathsModel : IDisposable
    {
        /// <summary>
        /// Puts the file, as it is now, on the black list.
        /// </summary>
        void AddFileToHash(string path);

        /// <summary>
        /// Whether the file, as it is now, is on the black list; one changed since is not.
        /// </summary>
        bool IsInBlackList(string path);

        List<FileInfo> GetFilteredDocumentPaths(string folderPath);
    }
}
