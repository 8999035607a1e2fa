using System;
using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// A tool's own history: from its start to its finish it keeps the operations recorded, each with
    /// the state that takes it back, the oldest dropped beyond the size it was started with.
    /// </summary>
    public class LocalOperationManager : ILocalOperationManager
    {
        private readonly LinkedList<(IStatefullObject Target, IMemento State)> _steps = new LinkedList<(IStatefullObject Target, IMemento State)>();
        private int? _size;

        public event Action StepRecorded;

        public event Action UndoRedoExecuted;

        public bool IsBusy { get; set; }

        public void StartLocalHistory(int? sizeLocalHistory = default)
        {
            Clear();
            _size = sizeLocalHistory;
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
            }
        }
    }
}
