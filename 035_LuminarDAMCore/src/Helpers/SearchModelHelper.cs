using System;
using System.IO;
using System.Linq;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// Finds folders of the catalogue by their path.
    /// </summary>
    public static class SearchModelHelper
    {
        /// <summary>
        /// The catalogue's folder at the path; null when it has none.
        /// </summary>
        public static FolderNodeModel GetExistingRefFolder(FolderNodeModel rootFolder, string folderPath)
        {
            string path = folderPath?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return NodeManagerHelper.GetFolders(rootFolder).FirstOrDefault(x => string.Equals(x.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The catalogue's deepest folder that holds the image's folder; null when none does.
        /// </summary>
        public static FolderNodeModel FindParentRootFolderModel(FolderNodeModel rootFolder, IDAMImageModel image)
        {
            string path = Path.GetDirectoryName(image?.GetImagePath() ?? string.Empty) ?? string.Empty;
            return NodeManagerHelper.GetFolders(rootFolder)
                .Where(x => !string.IsNullOrEmpty(x.Path) && (string.Equals(path, x.Path, StringComparison.OrdinalIgnoreCase) || path.StartsWith(x.Path.TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                .OrderByDescending(x => x.Path.Length).FirstOrDefault();
        }
    }
}
