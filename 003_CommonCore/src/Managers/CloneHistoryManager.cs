using System;
using System.Threading.Tasks;
using Common.Core.Events.HistoryEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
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
        private string _openedCloneId;
        private bool _isStamped;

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
        /// Starts an empty history and keeps the stamps the image has now. The composer keeps the
        /// stamps it stores; the list keeps every step recorded until it is finished.
        /// </summary>
        public void StartLocalHistory(int sizeLocalHistory)
        {
            BeginLocalHistoryWithoutSteps();
            _openedCloneId = _composerStorage.CurrentImageComposer?.StoreCloneAndStamp();
            _isStamped = false;
        }

        /// <summary>
        /// When the tool's stamps changed since its visit started (or restarted), by a stamp or by this
        /// history's undo or redo, the visit becomes one step of the image's history, which takes in
        /// the edit made for it: its undo sets the stamps and their result back to what the tool
        /// started with, its redo brings the visit's result back.
        /// </summary>
        public void AddVisitOperation()
        {
            IImageComposer composer = _composerStorage.CurrentImageComposer;
            if (_openedCloneId is { } openedCloneId && _isStamped)
            {
                _openedCloneId = null;
                string cloneId = composer?.StoreCloneAndStamp();
                // RecordEditAction does its first action now and on redo, its second on undo.
                composer?.RecordEditAction(() => RestoreVisit(composer, cloneId), () => RestoreVisit(composer, openedCloneId));
            }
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
            _openedCloneId = null;
        }

        public void AddOperationToUndoRedo(CloneHistoryInfo historyInfo)
        {
            CloneHistoryInfo previous = _currentHistoryInfo;
            _currentHistoryInfo = historyInfo;
            if (previous != null)
            {
                _isStamped = true;
                RecordActionWithoutExecute(() => Restore(historyInfo), () => Restore(previous));
            }
        }

        private void Restore(CloneHistoryInfo historyInfo)
        {
            _currentHistoryInfo = historyInfo;
            _isStamped = true;
            _composerStorage.CurrentImageComposer?.RestoreCloneAndStamp(historyInfo.CloneAndStampId);
            LocalHistoryStepChanged?.Invoke(new CloneAndStampHistoryStepEventArgs(historyInfo.ClonePoint, historyInfo.StampPoint));
        }

        private static Task RestoreVisit(IImageComposer composer, string cloneId)
        {
            composer.RestoreCloneAndStamp(cloneId);
            composer.DumpState();
            return Task.CompletedTask;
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
                // An open visit goes on from the stamps the image's step left.
                if (_openedCloneId != null)
                {
                    _openedCloneId = _composerStorage.CurrentImageComposer?.StoreCloneAndStamp();
                    _isStamped = false;
                }
            }
        }
    }
}
