/*
 * Creates a revertible operation for a stateful target, a memento of its state and a manager.
 */
namespace Common.Core.Interfaces
{
    public interface IOperationFactory
    {
        /// <summary>
        /// TOperation must have a parameterless constructor, as the new() constraint requires.
        /// </summary>
        IRevertibleOperation<TDTO, TManager> CreateOperation<TOperation, TDTO, TManager>(IStatefullObject<TDTO> target, IMemento<TDTO> state, TManager manager) where TOperation : IRevertibleOperation<TDTO, TManager>, new();
    }
}
