/*
 * Carries one batch of file-system changes under a root folder: the paths created and the paths
 * deleted. Both collections are read-only views handed in by the creator.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Models.FilesWatcher.EventArgs
{
    internal class ItemsChangedArgs
    {
        public FolderNodeModel RootFolder { get; }
        public IReadOnlyCollection<string> CreatedPaths { get; }
        public IReadOnlyCollection<string> DeletedPaths { get; }

        public ItemsChangedArgs(FolderNodeModel rootFolder, IReadOnlyCollection<string> createdPaths,
            IReadOnlyCollection<string> deletedPaths)
        {
            RootFolder = rootFolder;
            CreatedPaths = createdPaths;
            DeletedPaths = deletedPaths;
        }
    }
}
