/*
 * Builds an image's file name, full path and accessibility from its folder model and database
 * record, reading them on every access so folder changes show through at once.
 */
using System.IO;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Models
{
    public class ImagePathModel
    {
        private readonly IDBImageWrapper _dbImage;

        /// <summary>
        /// Replacing the folder model moves every derived property to the new folder without
        /// rebuilding this object.
        /// </summary>
        internal FolderPathModel FolderPathModel { get; set; }

        public string FileName => _dbImage?.FileName ?? string.Empty;

        public string PathToFile => Path.Combine(FolderPathModel.FullPath, FileName);

        public string PathToContainingFolder => FolderPathModel.FullPath;

        public bool IsAccessible => FolderPathModel.IsAccessible;

        internal ImagePathModel(FolderPathModel folderPathModel, IDBImageWrapper image)
        {
            FolderPathModel = folderPathModel.OrThrowIfNull(nameof(folderPathModel));
            _dbImage = image.OrThrowIfNull(nameof(image));
        }
    }
}
