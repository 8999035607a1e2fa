using Common.Core.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Makes the catalogue's undoable operations: each one is set on its target, with the state
    /// that reverts it and the manager that runs it.
    /// </summary>
    public class DAMRevertibleOperationFactory : IOperationFactory
    {
        public IRevertibleOperation<TDTO, TManager> CreateOperation<TOperation, TDTO, TManager>(IStatefullObject<TDTO> target, IMemento<TDTO> state, TManager manager)
            where TOperation : IRevertibleOperation<TDTO, TManager>, new()
        {
            return new TOperation().SetTarget(target).SetState(state).SetManager(manager);
        }
    }
}
