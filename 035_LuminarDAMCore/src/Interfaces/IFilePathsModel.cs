using System;
using System.Collections.Generic;
using System.IO;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The files the catalogue does not take (known by a hash of their paths), and the filter that
    /// leaves them out of the files offered for import.
    /// </summary>
    public interface IFilePathsModel : IDisposable
    {
        void AddFileToHash(string path);

        /// <summary>
        /// The documents in the folder that are not left out.
        /// </summary>
        List<FileInfo> GetFilteredDocumentPaths(string folderPath);
    }
}
