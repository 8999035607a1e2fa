/*
 * Reads the stored last-sync value for a name as a long through DBContext.GetLastSyncedAt and
 * returns it as is.
 */
namespace Luminar.DAM.Core.Operations.LastSyncAt
{
    public class GetLastSyncAtOperation : DBOperation<long>
    {
        internal string Name { get; private set; }

        public GetLastSyncAtOperation(string name)
        {
            Name = name;
        }

        public override long Execute(DBContext operationManager)
        {
            return operationManager.GetLastSyncedAt(Name);
        }
    }
}
