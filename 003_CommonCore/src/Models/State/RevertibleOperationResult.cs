using Common.Core.Interfaces;

namespace Common.Core.Models.State
{
    /// <summary>
    /// What running a revertible operation gave: the operation and the state that undoes it; a chained operation's result holds the result of the part before it.
    /// </summary>
    public class RevertibleOperationResult : IRevertibleOperationResult
    {
        public RevertibleOperationResult(IRevertibleOperation operation, IMemento state)
        {
            Operation = operation;
            State = state;
        }

        public IMemento State { get; }

        public IRevertibleOperation Operation { get; }

        public IRevertibleOperationResult PartResult { get; set; }
    }
}
