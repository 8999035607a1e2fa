/*
 * Finds a database resource by its cloud id through DBContext.GetResourceByCloudId and returns
 * whatever that call yields.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Resources
{
    internal class GetResourceByCloudIdOperation : DBOperation<DBResourceWrapper>
    {
        internal string CloudId { get; }

        internal GetResourceByCloudIdOperation(string cloudId)
        {
            CloudId = cloudId;
        }

        public override DBResourceWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetResourceByCloudId(CloudId);
        }
    }
}
