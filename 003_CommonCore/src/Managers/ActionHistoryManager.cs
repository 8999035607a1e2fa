using System;
using System.Collections.Generic;

namespace Common.Core.Managers
{
    /// <summary>
    /// A tool's own undo and redo list while the tool is open. Steps are kept from StartHistory
    /// until Clear; a new step drops the steps that were undone.
    /// </summary>
    public class ActionHistoryManager
    {
        private readonly Stack<(Action Redo, Action Undo)> _undoSteps = new Stack<(Action, Action)>();
        private readonly Stack<(Action Redo, Action Undo)> _redoSteps = new Stack<(Action, Action)>();
        private bool _isStarted;

        /// <summary>
        /// Raised when a step is kept.
        /// </summary>
        public event Action StepRecorded;

        /// <summary>
        /// True while the history is started and has a step to undo.
        /// </summary>
        public bool CanUndo => _isStarted && _undoSteps.Count > 0;

        public bool CanRedo => _isStarted && _redoSteps.Count > 0;

        public void StartHistory()
        {
            _isStarted = true;
        }

        /// <summary>
        /// Runs the action, then keeps it as a step.
        /// </summary>
        public void RecordAction(Action redoAction, Action undoAction)
        {
            redoAction();
            RecordActionWithoutExecute(redoAction, undoAction);
        }

        /// <summary>
        /// Keeps a step whose action has already been done.
        /// </summary>
        public void RecordActionWithoutExecute(Action redoAction, Action undoAction)
        {
            if (!_isStarted)
                return;

            _undoSteps.Push((redoAction, undoAction));
            _redoSteps.Clear();
            StepRecorded?.Invoke();
        }

        public void Undo()
        {
            if (_undoSteps.Count == 0)
                return;

            var step = _undoSteps.Pop();
            step.Undo();
            _redoSteps.Push(step);
        }

        public void Redo()
        {
            if (_redoSteps.Count == 0)
                return;

            var step = _redoSteps.Pop();
            step.Redo();
            _undoSteps.Push(step);
        }

        /// <summary>
        /// Drops every step and closes the history.
        /// </summary>
        public void Clear()
        {
            _undoSteps.Clear();
            _redoSteps.Clear();
            _isStarted = false;
        }
    }
}
