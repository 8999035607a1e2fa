/*
 * Updates a root reference folder's content from one parameters object.
 */
using Luminar.DAM.Core.DataModels;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IRefFolderUpdater
    {
        void UpdateRootRefFolderContent(RefFolderUpdateParameters updateParams);
    }
}
