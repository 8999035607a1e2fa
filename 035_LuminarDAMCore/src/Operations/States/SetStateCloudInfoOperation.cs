/*
 * Writes cloud sync metadata onto an existing image state: the updated and deleted timestamps and
 * an integer sync status, passed unchanged.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.States
{
    internal class SetStateCloudInfoOperation : DBOperation<bool>
    {
        internal IDBImageStateWrapper State { get; }
        internal long UpdatedAt { get; }
        internal long DeletedAt { get; }
        internal int SyncStatus { get; }

        internal SetStateCloudInfoOperation(IDBImageStateWrapper state, long updatedAt, long deletedAt, int syncStatus)
        {
            State = state;
            UpdatedAt = updatedAt;
            DeletedAt = deletedAt;
            SyncStatus = syncStatus;
        }

        /// <summary>
        /// Returns true whenever SetStateCloudInfo returns, as that call yields no result.
        /// </summary>
        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetStateCloudInfo(State, UpdatedAt, DeletedAt, SyncStatus);
            return true;
        }
    }
}
