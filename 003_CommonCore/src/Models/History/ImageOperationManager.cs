/*
 * Holds the edit history as two stacks of steps, each step a list of redo and undo pairs.
 * Recording pushes the open transaction plus the given action as one step and clears the undone
 * stack. Undo moves the last step to the undone stack and runs its undos in reverse order, and
 * Redo moves it back and runs its redos in order. Both publish StepChanging true before and false
 * after, and the manager's own subscription turns the false into ImageHistoryStepChanged. The lock
 * guards the stacks and the transaction, while the actions and events run outside it.
 */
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
    /// Undo reverts the last step and Redo does it again, each told before and after as the
    /// document's move to a step is; a new step drops the steps undone.
    /// </summary>
    public class ImageOperationManager : IImageOperationManager
    {
        private readonly object _sync = new object();
        private readonly IEventAggregator _eventAggregator;
        private readonly Stack<List<(Func<Task> Redo, Func<Task> Undo)>> _steps = new Stack<List<(Func<Task> Redo, Func<Task> Undo)>>();
        private readonly Stack<List<(Func<Task> Redo, Func<Task> Undo)>> _undoneSteps = new Stack<List<(Func<Task> Redo, Func<Task> Undo)>>();
        private List<(Func<Task> Redo, Func<Task> Undo)> _transaction;
        private bool _isEditCreated;

        public ImageOperationManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Subscribed on the publisher thread with a strong reference, so
            // ImageHistoryStepChanged is raised synchronously by whoever publishes StepChanging
            // false, including other publishers.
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

        /// <summary>
        /// Replaces any open transaction and drops its actions; the starting action alone does not
        /// count as an edit.
        /// </summary>
        public void StartTransaction(Func<Task> redo, Func<Task> undo)
        {
            lock (_sync)
            {
                _transaction = new List<(Func<Task> Redo, Func<Task> Undo)> { (redo, undo) };
                _isEditCreated = false;
            }
        }

        public void AddActionToTransaction(Func<Task> redo, Func<Task> undo)
        {
            lock (_sync)
            {
                // Adding an action without a started transaction opens one.
                _transaction ??= new List<(Func<Task> Redo, Func<Task> Undo)>();
                _transaction.Add((redo, undo));
                _isEditCreated = true;
            }
        }

        public void RecordAction(Func<Task> redo, Func<Task> undo)
        {
            // The redo task is started but not awaited, so the step is recorded while the action
            // may still be running.
            redo?.Invoke();
            RecordActionWithoutExecute(redo, undo);
        }

        public void RecordActionWithoutExecute(Func<Task> redo, Func<Task> undo, string uuid = null)
        {
            lock (_sync)
            {
                // The given action goes last in the step, after the transaction's actions, so a
                // redo runs them in the order they were added.
                var step = _transaction ?? new List<(Func<Task> Redo, Func<Task> Undo)>();
                step.Add((redo, undo));
                _steps.Push(step);
                _undoneSteps.Clear();
                _transaction = null;
                _isEditCreated = false;
            }

            // Raised outside the lock with the uuid, which is null unless the caller gives one.
            StepRecorded?.Invoke(uuid);
        }

        public void Clear()
        {
            lock (_sync)
            {
                _steps.Clear();
                _undoneSteps.Clear();
                _transaction = null;
                _isEditCreated = false;
            }
        }

        public void DropUndoneSteps()
        {
            lock (_sync)
            {
                _undoneSteps.Clear();
            }
        }

        public bool CanUndo()
        {
            lock (_sync)
            {
                return _steps.Count > 0;
            }
        }

        public bool CanRedo()
        {
            lock (_sync)
            {
                return _undoneSteps.Count > 0;
            }
        }

        public async Task Undo()
        {
            List<(Func<Task> Redo, Func<Task> Undo)> step;
            lock (_sync)
            {
                // The step is moved to the undone stack under the lock before its actions run, so
                // CanRedo is already true while they run.
                if (!_steps.TryPop(out step)) return;
                _undoneSteps.Push(step);
            }

            _eventAggregator.GetEvent<StepChanging>().Publish(true);
            // Undos run last to first: for actions [A, B, C] the order is C, B, A, and each one is
            // awaited before the next.
            for (int i = step.Count - 1; i >= 0; i--)
            {
                if (step[i].Undo != null) await step[i].Undo();
            }

            _eventAggregator.GetEvent<StepChanging>().Publish(false);
        }

        public async Task Redo()
        {
            List<(Func<Task> Redo, Func<Task> Undo)> step;
            lock (_sync)
            {
                if (!_undoneSteps.TryPop(out step)) return;
                _steps.Push(step);
            }

            _eventAggregator.GetEvent<StepChanging>().Publish(true);
            foreach (var action in step)
            {
                if (action.Redo != null) await action.Redo();
            }

            _eventAggregator.GetEvent<StepChanging>().Publish(false);
        }

        private void OnStepChanging(bool isChanging)
        {
            // Only the end of a change (false) raises ImageHistoryStepChanged, once per Undo or
            // Redo.
            if (!isChanging)
            {
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
