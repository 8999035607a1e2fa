/*
 * Connects file watching to the node manager through events: the constructor subscribes to file
 * changes, to the end of node initialisation and to folders being added, and Stop detaches those
 * handlers before it stops the file system manager. Once all nodes exist, each folder directly
 * under the root starts being watched. A folder added later is watched only when its IsRefFolder
 * is set. Each batch of created and deleted paths reported for a watched root folder goes back to
 * the node manager as one content update of that folder.
 */
using System.Linq;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models.FilesWatcher.EventArgs;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Keeps the catalogue's folders in step with the disk: each folder added to the catalogue is
    /// watched, and what is created or deleted in it reaches the node manager.
    /// </summary>
    public class FileSystemWatcherEventsManager
    {
        private readonly FileSystemManager _fileSystemManager;
        private readonly NodeManager _nodeManager;

        public FileSystemWatcherEventsManager(FileSystemManager fileSystemManager, NodeManager nodeManager, ImagesManager imagesManager, DAMStorage storage,
            IgnorePathsProvider ignorePathsProvider)
        {
            _fileSystemManager = fileSystemManager;
            _nodeManager = nodeManager;
            _fileSystemManager.ItemsChanged += OnItemsChanged;
            _nodeManager.AllNodesInitialized += OnAllNodesInitialized;
            _nodeManager.FolderAdded += OnFolderAdded;
        }

        public void Stop()
        {
            // The handlers are detached before the watcher stops, so a change reported during
            // shutdown no longer reaches the node manager.
            _fileSystemManager.ItemsChanged -= OnItemsChanged;
            _nodeManager.AllNodesInitialized -= OnAllNodesInitialized;
            _nodeManager.FolderAdded -= OnFolderAdded;
            _fileSystemManager.Stop();
        }

        private void OnAllNodesInitialized()
        {
            // Only the root's direct folder children are passed here; nested folders are not
            // started separately.
            foreach (FolderNodeModel refFolder in _nodeManager.RootFolder.Children.OfType<FolderNodeModel>())
            {
                _fileSystemManager.StartWatching(refFolder);
            }
        }

        private void OnFolderAdded(FolderNodeModel folder)
        {
            if (folder.IsRefFolder)
            {
                _fileSystemManager.StartWatching(folder);
            }
        }

        private void OnItemsChanged(ItemsChangedArgs args)
        {
            _nodeManager.UpdateRootRefFolderContent(new RefFolderUpdateParameters(args.RootFolder, args.CreatedPaths, args.DeletedPaths));
        }
    }
}
