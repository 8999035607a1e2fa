/*
 * Writes cloud sync metadata onto an existing resource: the updated and deleted timestamps as
 * longs and an integer sync status, all passed unchanged.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Resources
{
    internal class SetResourceCloudInfoOperation : DBOperation<bool>
    {
        internal DBResourceWrapper Resource { get; }
        internal long UpdatedAt { get; }
        internal long DeletedAt { get; }
        internal int SyncStatus { get; }

        internal SetResourceCloudInfoOperation(DBResourceWrapper resource, long updatedAt, long deletedAt, int syncStatus)
        {
            Resource = resource;
            UpdatedAt = updatedAt;
            DeletedAt = deletedAt;
            SyncStatus = syncStatus;
        }

        /// <summary>
        /// Returns true whenever SetResourceCloudInfo returns, as that call yields no result;
        /// failures surface only as exceptions.
        /// </summary>
        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetResourceCloudInfo(Resource, UpdatedAt, DeletedAt, SyncStatus);
            return true;
        }
    }
}
