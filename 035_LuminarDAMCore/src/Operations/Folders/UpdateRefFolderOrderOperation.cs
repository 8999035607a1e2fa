/*
 * Wraps a change to a reference folder's float ordering key as a database operation; Execute
 * passes the id and order to DBContext.UpdateRefFolderOrder and returns its result.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Folders
{
    public class UpdateRefFolderOrderOperation : DBOperation<DBRefFolderWrapper>
    {
        public long Id { get; }
        public float Order { get; }

        public UpdateRefFolderOrderOperation(long id, float order)
        {
            Id = id;
            Order = order;
        }

        public override DBRefFolderWrapper Execute(DBContext context)
        {
            return context.UpdateRefFolderOrder(Id, Order);
        }
    }
}
