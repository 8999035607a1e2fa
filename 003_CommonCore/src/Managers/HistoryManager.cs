using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// A document's history: its steps in order and the step the document is at. Adding a step after undoing drops the steps that were undone; the interface is told of every change.
    /// </summary>
    public class HistoryManager
    {
        private readonly object _sync = new object();
        private readonly IUIController _uiController;
        private readonly List<HistoryStepInfo> _steps = new List<HistoryStepInfo>();

        public HistoryManager(IUIController uiController)
        {
            _uiController = uiController;
        }

        /// <summary>
        /// Index of the step the document is at, -1 before the first step.
        /// </summary>
        public int CurrentStepIndex { get; private set; } = -1;

        public IReadOnlyList<HistoryStepInfo> Steps
        {
            get
            {
                lock (_sync)
                {
                    return _steps.ToList();
                }
            }
        }

        public void AddStep(HistoryStepInfo step)
        {
            List<HistoryStepInfo> steps;
            lock (_sync)
            {
                _steps.RemoveRange(CurrentStepIndex + 1, _steps.Count - CurrentStepIndex - 1);
                _steps.Add(step);
                CurrentStepIndex = _steps.Count - 1;
                steps = _steps.ToList();
            }

            _uiController?.HistoryStepsChanged(steps);
            _uiController?.HistoryCurrentStepChanged(step.Name);
        }
    }
}
