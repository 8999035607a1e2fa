using System;
using System.Collections.Generic;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Prism.Events;

namespace Common.UI.Controls.History.Models
{
    /// <summary>
    /// The history list as the history tab shows it: the document's steps, newest first, and its
    /// current step, as the editor core publishes them. The user may not move through the steps
    /// while the document is being moved to one.
    /// </summary>
    public class HistoryStepsModel
    {
        private bool _isStepChanging;

        public event Action<IEnumerable<IHistoryStepInfo>> HistoryStepsListChanged;

        public event Action<string> HistoryCurrentStepChanged;

        /// <summary>
        /// Called when moving through the steps becomes possible or impossible.
        /// </summary>
        public Action ResetHistoryCanExecuteAction { get; set; }

        public HistoryStepsModel(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<StepsChanged>().Subscribe(OnStepsChanged, ThreadOption.UIThread);
            eventAggregator.GetEvent<CurrentStepChanged>().Subscribe(OnCurrentStepChanged, ThreadOption.UIThread);
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.UIThread);
        }

        public bool CanExecuteUndoRedoHistory()
        {
            return !_isStepChanging;
        }

        private void OnStepsChanged(IEnumerable<IHistoryStepInfo> steps)
        {
            HistoryStepsListChanged?.Invoke(steps);
        }

        private void OnCurrentStepChanged(string stepId)
        {
            HistoryCurrentStepChanged?.Invoke(stepId);
        }

        private void OnStepChanging(bool isChanging)
        {
            _isStepChanging = isChanging;
            ResetHistoryCanExecuteAction?.Invoke();
        }
    }
}
