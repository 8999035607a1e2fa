using System;
using System.Threading.Tasks;
using Common.Core.Events.HistoryEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Prism.Events;

namespace Common.Core.Managers
{
    /// <summary>
    /// The erase tool's undo and redo list. Each step holds the mask or the erase result the
    /// composer stored before and after it; undo and redo restore them.
    /// </summary>
    public class EraseHistoryManager : ActionHistoryManager
    {
        private readonly IImageComposerStorage _composerStorage;
        private string _maskId;
        private string _eraseId;
        private string _openedEraseId;

        public EraseHistoryManager(IImageComposerStorage composerStorage, IEventAggregator eventAggregator)
        {
            _composerStorage = composerStorage;
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// Raised before and after an undo or redo of the image's history.
        /// </summary>
        public event Action ImageHistoryStepChanging;

        public event Action ImageHistoryStepChanged;

        private IImageComposer Composer => _composerStorage.CurrentImageComposer;

        /// <summary>
        /// Starts an empty history from the mask and erase result the image has now.
        /// </summary>
        public void StartLocalHistory()
        {
            Clear();
            StartHistory();
            _maskId = Composer?.StoreMask();
            _eraseId = _openedEraseId = Composer?.StoreErase();
        }

        /// <summary>
        /// When the tool has erased since it opened (or since this was last called), its visit becomes
        /// one step of the image's history, which takes in the edit made for it: its undo sets the
        /// erasures and their result back to what the tool opened with, its redo brings the visit's
        /// result back.
        /// </summary>
        public void AddVisitOperation()
        {
            IImageComposer composer = Composer;
            string openedEraseId = _openedEraseId, eraseId = _eraseId;
            if (eraseId != openedEraseId)
            {
                _openedEraseId = eraseId;
                // RecordEditAction does its first action now and on redo, its second on undo.
                composer?.RecordEditAction(() => RestoreVisit(composer, eraseId), () => RestoreVisit(composer, openedEraseId));
            }
        }

        public void FinishLocalHistory()
        {
            Clear();
            _maskId = null;
            _eraseId = _openedEraseId = null;
        }

        /// <summary>
        /// Keeps the erase result as it is now, before an erase changes it.
        /// </summary>
        public void StoreEraseCurrentState()
        {
            _eraseId = Composer?.StoreErase();
        }

        public void AddMaskOperationToUndoRedo()
        {
            string oldMaskId = _maskId;
            string newMaskId = Composer?.StoreMask();
            _maskId = newMaskId;
            RecordActionWithoutExecute(() => RestoreMask(newMaskId), () => RestoreMask(oldMaskId));
        }

        public void AddEraseOperationToUndoRedo()
        {
            string oldEraseId = _eraseId;
            string newEraseId = Composer?.StoreErase();
            _eraseId = newEraseId;
            RecordActionWithoutExecute(() => RestoreErase(newEraseId), () => RestoreErase(oldEraseId));
        }

        private void RestoreMask(string maskId)
        {
            _maskId = maskId;
            if (!string.IsNullOrEmpty(maskId))
            {
                Composer?.RestoreMask(maskId);
            }
        }

        private void RestoreErase(string eraseId)
        {
            _eraseId = eraseId;
            if (!string.IsNullOrEmpty(eraseId))
            {
                Composer?.RestoreErase(eraseId);
            }
        }

        private static Task RestoreVisit(IImageComposer composer, string eraseId)
        {
            composer.RestoreErase(eraseId);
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
                // An open visit goes on from the erasures the image's step left.
                if (_openedEraseId != null)
                {
                    _eraseId = _openedEraseId = Composer?.StoreErase();
                }
            }
        }
    }
}
