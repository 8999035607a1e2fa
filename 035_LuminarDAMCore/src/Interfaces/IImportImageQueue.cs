/*
 * Holds images waiting to be imported and the folders they belong to. StartImport takes a handler
 * for batches of image args with their folders and a callback that receives folders when the
 * import finishes.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IImportImageQueue
    {
        void StartImport(System.Action<IEnumerable<AddNewImageArgs>, IEnumerable<FolderNodeModel>> importAction, System.Action<IEnumerable<FolderNodeModel>> importFinished);
        void Stop();

        void EnqueueImage(AddNewImageArgs image);

        void AddFolder(FolderNodeModel folder);
        void RemoveFolder(FolderNodeModel folder);
    }
}
