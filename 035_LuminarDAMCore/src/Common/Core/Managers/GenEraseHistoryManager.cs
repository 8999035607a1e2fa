/*
 * Records generative-erase mask and processor snapshots as undo/redo steps in a local operation
 * history. Each step pairs a memento of the previous GenEraseHistoryInfo with a
 * GenEraseStatefullModel that holds the new info and this manager. StateChanged accepts any
 * object, keeps it as current only when it is a GenEraseHistoryInfo, and raises MaskChanged with
 * its mask flag. StartLocalHistory must come first, because it opens the history and sets the
 * baseline that later steps revert to.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Brush;
using Common.Core.Models.State;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System;

namespace Common.Core.Managers
{
    public class GenEraseHistoryManager : IGenEraseHistoryManager
    {
        private readonly IGenerativeProcessorCreator _generativeStorage;
        private readonly ILocalOperationManager _localOperationManager;
        /// <summary>
        /// The latest recorded info, captured as the memento of the next step; null from
        /// StartLocalHistory's reset until the baseline is recorded.
        /// </summary>
        private GenEraseHistoryInfo _currentHistoryInfo;

        /// <summary>
        /// Null when the current processor is not an erase processor, so the ?. calls below then
        /// give a null mask id.
        /// </summary>
        public IGenEraseProcessor GenEraseProcessor => _generativeStorage.CurrentProcessor as IGenEraseProcessor;

        public event Action<bool> MaskChanged;

        public GenEraseHistoryManager(IGenerativeProcessorCreator generativeStorage, ILocalOperationManager localOperationManager)
        {
            _generativeStorage = generativeStorage;
            _localOperationManager = localOperationManager;
        }

        public void StartLocalHistory(int? sizeLocalHistory = default)
        {
            _localOperationManager.StartLocalHistory(sizeLocalHistory);
            // An empty string casts to null, so this clears the current info and reports no mask;
            // the next call then only sets a baseline and adds no undo step.
            StateChanged(string.Empty);
            AddMaskOperationToUndoRedo(false);
        }

        public void FinishLocalHistory()
        {
            _localOperationManager.FinishLocalHistory();
        }

        public void AddMaskOperationToUndoRedo(bool maskExists = true)
        {
            // A mask-only entry: it carries no processor state id.
            GenEraseHistoryInfo newHistoryInfo = new GenEraseHistoryInfo(GenEraseProcessor?.StoreMask(), string.Empty, maskExists);
            AddOperationToUndoRedo(newHistoryInfo);
        }

       public void AddEraseOperationToUndoRedo()
        {
            // Stores both the mask and the full processor state, so undoing past this step
            // restores the image as well as the mask.
            GenEraseHistoryInfo newHistoryInfo = new GenEraseHistoryInfo(GenEraseProcessor?.StoreMask(), _generativeStorage.CurrentProcessor?.StoreState(), true);

            AddOperationToUndoRedo(newHistoryInfo);
        }

        public void StateChanged(object stateId)
        {
            _currentHistoryInfo = stateId as GenEraseHistoryInfo;

            // With no current info this reports false.
            MaskChanged?.Invoke(_currentHistoryInfo?.MaskExists ?? false); 
        }

        public void StoreEraseCurrentState()
        {
            // Replaces the current info without adding an undo step; if there is no mask id, the
            // processor's StoreState result is used in both positions.
            if (!string.IsNullOrEmpty(_currentHistoryInfo?.MaskId))
            {
                _currentHistoryInfo = new GenEraseHistoryInfo(_currentHistoryInfo.MaskId, _generativeStorage.CurrentProcessor?.StoreState(), true);                
            }
            else
            {
                _currentHistoryInfo = new GenEraseHistoryInfo(_generativeStorage.CurrentProcessor?.StoreState(), _generativeStorage.CurrentProcessor?.StoreState(), true);
            }
        }

        public void SetIsBusy(bool isBusy)
        {
            _localOperationManager.IsBusy = isBusy;
        }

        private void AddOperationToUndoRedo(GenEraseHistoryInfo newHistoryInfo)
        {
            // No step is added when there is no baseline or when the new mask id is null or empty,
            // but the new info still becomes current.
            if (_currentHistoryInfo != null && !string.IsNullOrEmpty(newHistoryInfo.MaskId))
            {
                Memento<GenEraseHistoryInfo> memento = new Memento<GenEraseHistoryInfo>(_currentHistoryInfo);
                var operation = new LocalRevertibleOperation<GenEraseHistoryInfo>(new GenEraseStatefullModel(newHistoryInfo, this), memento);
                _localOperationManager.AddOperation<GenEraseHistoryInfo, IImageComposer>(operation, memento);
            }

            _currentHistoryInfo = newHistoryInfo;
        }
    }
}
