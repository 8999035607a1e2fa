using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Files.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// The files of a folder that the catalogue takes, and the folder node of a path.
    /// </summary>
    public static class NodeManagerHelper
    {
        /// <summary>
        /// The image files directly in the folder, without those the black list holds.
        /// </summary>
        public static List<FileInfo> GetFilteredFiles(string folderPath, IFilePathsModel blackListManager)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return new List<FileInfo>();
            }
            return new DirectoryInfo(folderPath).EnumerateFiles()
                .Where(x => (ImageFileTypes.CheckFileName(x.Name) || VideoFileTypes.CheckFileName(x.Name)) && !blackListManager.IsInBlackList(x.FullName))
                .ToList();
        }

        /// <summary>
        /// The folder of the catalogue whose path has the id given.
        /// </summary>
        public static bool TryGetDirectory(long pathId, DAMStorage storage, out FolderNodeModel folder)
        {
            folder = GetFolders(storage.RootFolder).FirstOrDefault(x => x.FolderPathModel?.Id == pathId);
            return folder != null;
        }

        internal static IEnumerable<FolderNodeModel> GetFolders(CatalogNodeModel node)
        {
            return node == null ? Enumerable.Empty<FolderNodeModel>() : node.Children.OfType<FolderNodeModel>().SelectMany(x => GetFolders(x).Prepend(x));
        }
    }
}
