using System;
using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// A tool's own history: from its start to its finish it keeps the operations recorded, each with
    /// the state that takes it back, the oldest dropped beyond the size it was started with. Undo sets
    /// a step's state on its target, and redo sets back the state that replaced; a new step drops the
    /// steps undone.
    /// </summary>
    public class LocalOperationManager : ILocalOperationManager
    {
        private readonly LinkedList<(IStatefullObject Target, IMemento State)> _steps = new LinkedList<(IStatefullObject Target, IMemento State)>();
        private readonly LinkedList<(IStatefullObject Target, IMemento State)> _undoneSteps = new LinkedList<(IStatefullObject Target, IMemento State)>();
        private int? _size;
        private bool _isStarted;

        public event Action StepRecorded;

        public event Action UndoRedoExecuted;

        public bool IsBusy { get; set; }

        public bool CanUndo => _isStarted && _steps.Count > 0;

        public bool CanRedo => _isStarted && _undoneSteps.Count > 0;

        public void StartLocalHistory(int? sizeLocalHistory = default)
        {
            Clear();
            _size = sizeLocalHistory;
            _isStarted = true;
        }

        public void FinishLocalHistory()
        {
            Clear();
            _size = null;
        }

        public void AddOperation<D, M>(IRevertibleOperation<D, M> operation, IMemento memento)
        {
            lock (_steps)
            {
                _steps.AddLast((operation.GetTarget(), memento));
                _undoneSteps.Clear();
                while (_size.HasValue && _steps.Count > _size.Value)
                {
                    _steps.RemoveFirst();
                }
            }

            StepRecorded?.Invoke();
        }

        public void Clear()
        {
            lock (_steps)
            {
                _steps.Clear();
                _undoneSteps.Clear();
                _isStarted = false;
            }
        }

        public void Undo() => Step(_steps, _undoneSteps);

        public void Redo() => Step(_undoneSteps, _steps);

        /// <summary>
        /// The last step of one list has its state set on its target; the step, with the state that
        /// was replaced, goes to the other list.
        /// </summary>
        private void Step(LinkedList<(IStatefullObject Target, IMemento State)> from, LinkedList<(IStatefullObject Target, IMemento State)> to)
        {
            (IStatefullObject Target, IMemento State) step;
            lock (_steps)
            {
                if (IsBusy || from.Count == 0)
                {
                    return;
                }

                step = from.Last.Value;
                from.RemoveLast();
            }

            IMemento replaced = step.Target.SetState(step.State);
            lock (_steps)
            {
                to.AddLast((step.Target, replaced));
            }

            UndoRedoExecuted?.Invoke();
        }
    }
}
