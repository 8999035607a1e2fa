/*
 * Wraps a change to a collection's float ordering key as a database operation; Execute passes the
 * id and order to DBContext.UpdateCollectionOrder and returns its DBFilterWrapper.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Collections
{
    public class UpdateCollectionOrderOperation : DBOperation<DBFilterWrapper>
    {
        public long Id { get; }
        public float Order { get; }

        public UpdateCollectionOrderOperation(long id, float order)
        {
            Id = id;
            Order = order;
        }

        public override DBFilterWrapper Execute(DBContext context)
        {
            return context.UpdateCollectionOrder(Id, Order);
        }
    }
}
