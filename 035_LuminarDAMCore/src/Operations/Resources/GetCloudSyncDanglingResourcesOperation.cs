/*
 * Returns the cloud-sync dangling resources that DBContext.GetCloudSyncDanglingResources reports,
 * with no inputs of its own.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.Resources
{
    internal class GetCloudSyncDanglingResourcesOperation : DBOperation<List<DBResourceWrapper>>
    {
        public override List<DBResourceWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetCloudSyncDanglingResources();
        }
    }
}
