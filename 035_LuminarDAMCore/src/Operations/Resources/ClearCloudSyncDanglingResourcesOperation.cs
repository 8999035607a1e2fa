/*
 * Clears cloud-sync dangling resources in one call, with no inputs, and returns true once it
 * completes.
 */
namespace Luminar.DAM.Core.Operations.Resources
{
    internal class ClearCloudSyncDanglingResourcesOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.ClearCloudSyncDanglingResources();
            return true;
        }
    }
}
