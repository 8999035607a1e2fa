/*
 * Groups cloud-related command mediators behind properties. Two of them take a FolderNodeModel
 * parameter and five take none. Each property creates its mediator on first read and keeps it for
 * later reads. Subclasses can replace any of them through the protected setters.
 */
using Common.Infrastructure.Mediators.Base;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Mediators
{
    public class CloudCommandManager
    {
        /// <summary>
        /// Stays null until the matching property is first read or set; every backing field here
        /// follows the same lazy pattern.
        /// </summary>
        private ParametricCommandMediator<FolderNodeModel>? _addFolderToCloud;
        private ParametricCommandMediator<FolderNodeModel>? _addFolderToCloudWithDelays;
        private CommandMediator? _getAllCloudImages;
        private CommandMediator? _importImageFromCloud;
        private CommandMediator? _importSelectedImageFromCloud;
        private CommandMediator? _cleanCloud;
        private CommandMediator? _deleteSelectedImagesFromCloud;

        public CommandMediator ImportImageFromCloud
        {
            // The ?? assignment stores a new mediator on the first read and returns that same
            // instance afterwards, so all readers share one object; if a subclass assigns null,
            // the next read creates a fresh one.
            get => _importImageFromCloud ?? (_importImageFromCloud = new CommandMediator());
            protected set => _importImageFromCloud = value;
        }

        public CommandMediator ImportSelectedImagesFromCloud
        {
            get => _importSelectedImageFromCloud ?? (_importSelectedImageFromCloud = new CommandMediator());
            protected set => _importSelectedImageFromCloud = value;
        }

        public ParametricCommandMediator<FolderNodeModel> AddFolderToCloud
        {
            get => _addFolderToCloud ?? (_addFolderToCloud = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _addFolderToCloud = value;
        }

        public ParametricCommandMediator<FolderNodeModel> AddFolderToCloudWithDelays
        {
            get => _addFolderToCloudWithDelays ?? (_addFolderToCloudWithDelays = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _addFolderToCloudWithDelays = value;
        }

        /// <summary>
        /// This property reads and writes the _getAllCloudImages field.
        /// </summary>
        public CommandMediator GetAllCloudInfo
        {
            get => _getAllCloudImages ?? (_getAllCloudImages = new CommandMediator());
            protected set => _getAllCloudImages = value;
        }

        public CommandMediator CleanCloud
        {
            get => _cleanCloud ?? (_cleanCloud = new CommandMediator());
            protected set => _cleanCloud = value;
        }

        public CommandMediator DeleteSelectedImagesFromCloud
        {
            get => _deleteSelectedImagesFromCloud ?? (_deleteSelectedImagesFromCloud = new CommandMediator());
            protected set => _deleteSelectedImagesFromCloud = value;
        }

    }
}
