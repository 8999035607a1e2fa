/*
 * Returns the cloud-sync dangling image states that DBContext.GetCloudSyncDanglingImageStates
 * reports, with no inputs.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.States
{
    internal class GetCloudSyncDanglingImageStatesOperation : DBOperation<List<IDBImageStateWrapper>>
    {
        public override List<IDBImageStateWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetCloudSyncDanglingImageStates();
        }
    }
}
