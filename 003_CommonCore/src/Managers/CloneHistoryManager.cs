using System;
using Common.Core.Events.HistoryEvents;
using Common.Infrastructure.ImageProcessing;
using Prism.Events;

namespace Common.Core.Managers
{
    /// <summary>
    /// The clone and stamp tool's undo and redo list. The first step recorded is the state undo
    /// returns to; each later one restores the stamps the composer stored and tells the tool its
    /// points.
    /// </summary>
    public class CloneHistoryManager : ActionHistoryManager
    {
        private readonly IImageComposerStorage _composerStorage;
        private CloneHistoryInfo _currentHistoryInfo;

        public CloneHistoryManager(IImageComposerStorage composerStorage, IEventAggregator eventAggregator)
        {
            _composerStorage = composerStorage;
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// Raised before and after an undo or redo of the image's history.
        /// </summary>
        public event Action ImageHistoryStepChanging;

        public event Action ImageHistoryStepChanged;

        /// <summary>
        /// Raised when an undo or redo of this history has moved to another step.
        /// </summary>
        public event Action<LocalHistoryStepEventArgs> LocalHistoryStepChanged;

        /// <summary>
        /// True until a step is recorded in this history.
        /// </summary>
        public bool IsHistoryEmpty => _currentHistoryInfo == null;

        /// <summary>
        /// Starts an empty history. The composer keeps the stamps it stores; the list keeps every
        /// step recorded until it is finished.
        /// </summary>
        public void StartLocalHistory(int sizeLocalHistory)
        {
            BeginLocalHistoryWithoutSteps();
        }

        /// <summary>
        /// Drops the steps there are and starts again, so the next step recorded is the base one.
        /// </summary>
        public void BeginLocalHistoryWithoutSteps()
        {
            Clear();
            StartHistory();
            _currentHistoryInfo = null;
        }

        public void FinishLocalHistory()
        {
            Clear();
            _currentHistoryInfo = null;
        }

        public void AddOperationToUndoRedo(CloneHistoryInfo historyInfo)
        {
            CloneHistoryInfo previous = _currentHistoryInfo;
            _currentHistoryInfo = historyInfo;
            if (previous != null)
            {
                RecordActionWithoutExecute(() => Restore(historyInfo), () => Restore(previous));
            }
        }

        private void Restore(CloneHistoryInfo historyInfo)
        {
            _currentHistoryInfo = historyInfo;
            _composerStorage.CurrentImageComposer?.RestoreCloneAndStamp(historyInfo.CloneAndStampId);
            LocalHistoryStepChanged?.Invoke(new CloneAndStampHistoryStepEventArgs(historyInfo.ClonePoint, historyInfo.StampPoint));
        }

        private void OnStepChanging(bool isChanging)
        {
            if (isChanging)
            {
                ImageHistoryStepChanging?.Invoke();
            }
            else
            {
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
