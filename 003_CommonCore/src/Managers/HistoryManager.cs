using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;

namespace Common.Core.Managers
{
    /// <summary>
    /// A document's history: its steps in order, oldest first, and the step the document is at. Adding a step after
    /// undoing drops the steps that were undone. The interface is told of every change, with the steps newest first as
    /// the history list shows them and the current step by its id, the name of its step file.
    /// </summary>
    public class HistoryManager
    {
        private readonly object _sync = new object();
        private readonly IUIController _uiController;
        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly List<HistoryStepInfo> _steps = new List<HistoryStepInfo>();

        public HistoryManager(IUIController uiController, IHistoryStateLoader historyStateLoader)
        {
            _uiController = uiController;
            _historyStateLoader = historyStateLoader;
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
            lock (_sync)
            {
                _steps.RemoveRange(CurrentStepIndex + 1, _steps.Count - CurrentStepIndex - 1);
                _steps.Add(step);
                CurrentStepIndex = _steps.Count - 1;
            }

            RaiseStepsChanged();
        }

        /// <summary>
        /// Replaces the history with the given steps, the document being at currentStepIndex.
        /// </summary>
        public void SetSteps(IEnumerable<HistoryStepInfo> steps, int currentStepIndex)
        {
            lock (_sync)
            {
                _steps.Clear();
                _steps.AddRange(steps);
                CurrentStepIndex = currentStepIndex;
            }

            RaiseStepsChanged();
        }

        /// <summary>
        /// Brings the document to the state saved for the step at index and makes it the current step. False, with
        /// the current step kept, when the state could not be restored.
        /// </summary>
        public async Task<bool> SetCurrentStepAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
            IRenderManager renderManager, ILayersManager layersManager, IBrushService brushService, int index,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            var step = Steps[index];
            var result = await _historyStateLoader.LoadStateAsync(document, deserializeSpecific, _uiController,
                renderManager, layersManager, brushService, document.CacheManager.GetNameHistoryStepFile(step.Guid),
                cancellationToken);
            if (!result.IsSuccess)
            {
                return false;
            }

            lock (_sync)
            {
                CurrentStepIndex = index;
            }

            _uiController?.HistoryCurrentStepChanged(step.Guid);
            _uiController?.HistoryUserChangedStep(true);
            return true;
        }

        private void RaiseStepsChanged()
        {
            List<HistoryStepInfo> steps;
            HistoryStepInfo current;
            lock (_sync)
            {
                steps = Enumerable.Reverse(_steps).ToList();
                current = CurrentStepIndex >= 0 && CurrentStepIndex < _steps.Count ? _steps[CurrentStepIndex] : null;
            }

            _uiController?.HistoryStepsChanged(steps);
            _uiController?.HistoryCurrentStepChanged(current?.Guid);
        }
    }
}
