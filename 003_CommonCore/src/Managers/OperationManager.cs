using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// Undo and redo of revertible operations. Each step keeps, for every object an operation changed, the state that takes it back; undoing a step sets those states in reverse order and keeps the states it replaced for redo.
    /// </summary>
    public class OperationManager : IOperationManager
    {
        private readonly object _sync = new object();
        private readonly Stack<List<(IStatefullObject Target, IMemento State)>> _undoSteps = new Stack<List<(IStatefullObject Target, IMemento State)>>();
        private readonly Stack<List<(IStatefullObject Target, IMemento State)>> _redoSteps = new Stack<List<(IStatefullObject Target, IMemento State)>>();

        public IRevertibleOperation<TDTO, TManager> CreateOperation<TOperation, TDTO, TManager>(IStatefullObject<TDTO> target, IMemento<TDTO> state, TManager manager)
            where TOperation : IRevertibleOperation<TDTO, TManager>, new()
        {
            return new TOperation().SetTarget(target).SetState(state).SetManager(manager);
        }

        /// <summary>
        /// Records an operation that has already run, with the state that undoes it.
        /// </summary>
        public void Add<D, M>(IRevertibleOperation<D, M> operation, IMemento memento)
        {
            AddStep(new List<(IStatefullObject, IMemento)> { (operation.GetTarget(), memento) });
        }

        /// <summary>
        /// Runs the operation and its continuations and records them as one step.
        /// </summary>
        public void Execute<D, M>(IRevertibleOperation<D, M> operation)
        {
            var parts = new List<(IStatefullObject, IMemento)>();
            for (var result = operation.Execute(); result != null; result = result.PartResult)
            {
                parts.Insert(0, (result.Operation.GetTarget(), result.State));
            }

            AddStep(parts);
        }

        public bool CanUndo()
        {
            lock (_sync)
            {
                return _undoSteps.Count > 0;
            }
        }

        public bool CanRedo()
        {
            lock (_sync)
            {
                return _redoSteps.Count > 0;
            }
        }

        /// <summary>
        /// Takes the last step back. With doClearRedoStack the step cannot be redone.
        /// </summary>
        public void Undo(bool doClearRedoStack = false)
        {
            lock (_sync)
            {
                if (_undoSteps.Count == 0)
                {
                    return;
                }

                var redo = Apply(Enumerable.Reverse(_undoSteps.Pop()));
                if (doClearRedoStack)
                {
                    _redoSteps.Clear();
                }
                else
                {
                    redo.Reverse();
                    _redoSteps.Push(redo);
                }
            }
        }

        public void Redo()
        {
            lock (_sync)
            {
                if (_redoSteps.Count == 0)
                {
                    return;
                }

                _undoSteps.Push(Apply(_redoSteps.Pop()));
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                _undoSteps.Clear();
                _redoSteps.Clear();
            }
        }

        /// <summary>
        /// Forgets every step that changes the object, as when the object is gone.
        /// </summary>
        public void Remove<T>(T obj) where T : IStatefullObject
        {
            lock (_sync)
            {
                Filter(_undoSteps, obj);
                Filter(_redoSteps, obj);
            }
        }

        private void AddStep(List<(IStatefullObject, IMemento)> parts)
        {
            lock (_sync)
            {
                _undoSteps.Push(parts);
                _redoSteps.Clear();
            }
        }

        /// <summary>
        /// Sets each state in turn and gives the states they replaced, in the same order.
        /// </summary>
        private static List<(IStatefullObject Target, IMemento State)> Apply(IEnumerable<(IStatefullObject Target, IMemento State)> parts)
        {
            return parts.Select(part => (part.Target, part.Target.SetState(part.State))).ToList();
        }

        private static void Filter(Stack<List<(IStatefullObject Target, IMemento State)>> steps, IStatefullObject obj)
        {
            var kept = steps.Reverse()
                .Select(step => step.Where(part => !ReferenceEquals(part.Target, obj)).ToList())
                .Where(step => step.Count > 0)
                .ToList();
            steps.Clear();
            kept.ForEach(steps.Push);
        }
    }
}
