using System;
using System.Collections.Generic;
using System.IO;
using Common.Core.Enums;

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

        /// <summary>
        /// The image files among the paths given that the catalogue can take; NotSupported when
        /// one of the files is not such an image.
        /// </summary>
        (List<FileInfo>, ImportErrorType) GetFilteredImagePaths(IEnumerable<string> paths);

        /// <summary>
        /// The files a host program handed in that exist and are not on the black list.
        /// </summary>
        List<string> GetFilteredImagePathsForPlugin(IEnumerable<string> paths);
    }
}
