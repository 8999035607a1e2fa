/*
 * Stores a long last-sync value under a name through DBContext.SetLastSyncedAt. Execute returns
 * true whenever that call returns, since the call gives no result.
 */
namespace Luminar.DAM.Core.Operations.LastSyncAt
{
    public class SetLastSyncAtOperation : DBOperation<bool>
    {
        internal string Name { get; private set; }
        internal long Value { get; private set; }

        public SetLastSyncAtOperation(string name, long value)
        {
            Name = name;
            Value = value;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetLastSyncedAt(Name, Value);
            return true;
        }
    }
}
