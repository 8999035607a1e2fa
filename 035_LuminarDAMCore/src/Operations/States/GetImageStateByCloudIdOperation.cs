/*
 * Finds an image state by its cloud id through DBContext.GetImageStateByCloudId and returns
 * whatever that call yields.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.States
{
    internal class GetImageStateByCloudIdOperation : DBOperation<IDBImageStateWrapper>
    {
        internal string CloudId { get; }

        internal GetImageStateByCloudIdOperation(string cloudId)
        {
            CloudId = cloudId;
        }

        public override IDBImageStateWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetImageStateByCloudId(CloudId);
        }
    }
}
