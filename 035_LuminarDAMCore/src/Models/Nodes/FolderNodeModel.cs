using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// A folder of the catalogue: a folder on disk that was added to it (a reference folder) or a
    /// folder inside one, and a target that images are imported into.
    /// </summary>
    public class FolderNodeModel : CatalogNodeModel
    {
        public FolderNodeModel(FolderPathModel folderPathModel, DBRefFolderWrapper dbFolder, CatalogNodeModel parent, INodeManager nodeManager,
            ContainerEventManager containerEventManager)
            : base(parent, nodeManager, containerEventManager)
        {
            FolderPathModel = folderPathModel;
            DBFolder = dbFolder;
            CreationDate = folderPathModel != null && Directory.Exists(Path) ? Directory.GetCreationTime(Path) : DateTime.MinValue;
        }

        public FolderPathModel FolderPathModel { get; }

        /// <summary>
        /// The catalogue's reference of the folder added to it that this folder is, or lies in.
        /// </summary>
        public DBRefFolderWrapper DBFolder { get; }

        public string Path => FolderPathModel?.FullPath.TrimEnd('\\', '/');

        public DateTime CreationDate { get; }

        /// <summary>
        /// Whether the folder was added to the catalogue itself, not found inside such a folder.
        /// </summary>
        public bool IsRefFolder => DBFolder != null && FolderPathModel != null && DBFolder.PathId == FolderPathModel.Id;

        public override string Name => _name ?? System.IO.Path.GetFileName(Path);

        public override long Id => FolderPathModel?.Id ?? -1;

        public override NodeTypeEnum NodeType => NodeTypeEnum.FolderNode;

        public bool IsAccessible => FolderPathModel?.IsAccessible ?? false;

        /// <summary>
        /// Images dropped on the folder move into it, their files and catalogue rows with them.
        /// </summary>
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            ((NodeManager)NodeManager).MoveImagesToFolder(images, this);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A folder is renamed on disk, then in the catalogue.
        /// </summary>
        protected override Task<bool> CreateRenameTask(string newName)
        {
            string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path) ?? string.Empty, newName);
            if (!IsAccessible || Directory.Exists(newPath))
            {
                return Task.FromResult(false);
            }
            string oldPath = Path;
            Directory.Move(oldPath, newPath);
            UpdatePath(oldPath, newPath);
            return Task.FromResult(true);
        }

        /// <summary>
        /// The folder and those in it moved from oldPath to newPath: their paths follow, in the
        /// catalogue too.
        /// </summary>
        private void UpdatePath(string oldPath, string newPath)
        {
            FolderPathModel.UpdatePath(newPath + Path.Substring(oldPath.Length));
            FolderPathModel.Save();
            foreach (FolderNodeModel child in Children)
            {
                child.UpdatePath(oldPath, newPath);
            }
        }
    }
}
