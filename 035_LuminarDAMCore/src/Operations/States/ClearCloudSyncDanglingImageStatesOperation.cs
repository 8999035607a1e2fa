/*
 * Clears cloud-sync dangling history states in one call, with no inputs, and returns true once it
 * completes.
 */
namespace Luminar.DAM.Core.Operations.States
{
    internal class ClearCloudSyncDanglingImageStatesOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.ClearCloudSyncDanglingHistoryStates();
            return true;
        }
    }
}
