using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Events.HistoryEvents;
using Prism.Events;

namespace Common.Core.Models.History
{
    /// <summary>
    /// The steps of the edited image's history. A step keeps its actions with the ones that revert
    /// them; a transaction gathers the actions added to it into the next step that is recorded.
    /// </summary>
    public class ImageOperationManager : IImageOperationManager
    {
        private readonly object _sync = new object();
        private readonly Stack<List<(Func<Task> Redo, Func<Task> Undo)>> _steps = new Stack<List<(Func<Task> Redo, Func<Task> Undo)>>();
        private List<(Func<Task> Redo, Func<Task> Undo)> _transaction;
        private bool _isEditCreated;

        public ImageOperationManager(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        public event Action<object> StepRecorded;

        public event Action ImageHistoryStepChanged;

        /// <summary>
        /// An edit is created within the open transaction when an action was added to it.
        /// </summary>
        public bool IsEditCreated
        {
            get
            {
                lock (_sync)
                {
                    return _isEditCreated;
                }
            }
        }

        public void StartTransaction(Func<Task> undo, Func<Task> redo)
        {
            lock (_sync)
            {
                _transaction = new List<(Func<Task> Redo, Func<Task> Undo)> { (redo, undo) };
                _isEditCreated = false;
            }
        }

        public void AddActionToTransaction(Func<Task> undo, Func<Task> redo)
        {
            lock (_sync)
            {
                _transaction ??= new List<(Func<Task> Redo, Func<Task> Undo)>();
                _transaction.Add((redo, undo));
                _isEditCreated = true;
            }
        }

        public void RecordAction(Func<Task> redo, Func<Task> undo)
        {
            redo?.Invoke();
            RecordActionWithoutExecute(redo, undo);
        }

        public void RecordActionWithoutExecute(Func<Task> redo, Func<Task> undo, string uuid = null)
        {
            lock (_sync)
            {
                var step = _transaction ?? new List<(Func<Task> Redo, Func<Task> Undo)>();
                step.Add((redo, undo));
                _steps.Push(step);
                _transaction = null;
                _isEditCreated = false;
            }

            StepRecorded?.Invoke(uuid);
        }

        public void Clear()
        {
            lock (_sync)
            {
                _steps.Clear();
                _transaction = null;
                _isEditCreated = false;
            }
        }

        private void OnStepChanging(bool isChanging)
        {
            if (!isChanging)
            {
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
