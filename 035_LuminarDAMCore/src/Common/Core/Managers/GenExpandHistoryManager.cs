/*
 * Records generative-expand states as undo/redo steps in a local operation history, each pairing a
 * memento of the previous GenExpandHistoryInfo with a GenExpandStatefullModel holding the new one
 * and this manager. A step is either a resize entry carrying only margins or an expand entry
 * carrying the processor state, target size and prompt. StateChanged keeps a GenExpandHistoryInfo
 * as current and raises ExpandChanged with its margins, size and prompt; any other object clears
 * it silently. StartLocalHistory opens the history and records zero margins as the baseline.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Brush;
using Common.Core.Models.State;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System;
using System.Windows;

namespace Common.Core.Managers
{
    public class GenExpandHistoryManager : IGenExpandHistoryManager
    {
        private readonly IGenerativeProcessorCreator _generativeStorage;
        private readonly ILocalOperationManager _localOperationManager;
        /// <summary>
        /// Null after StartLocalHistory's reset until the baseline is set; StoreCurrentExpandState
        /// needs it to be non-null.
        /// </summary>
        private GenExpandHistoryInfo _currentHistoryInfo;

        public IGenExpandProcessor GenExpandProcessor => _generativeStorage.CurrentProcessor as IGenExpandProcessor;

        public event Action<Thickness, IntSize, string> ExpandChanged;

        public GenExpandHistoryManager(IGenerativeProcessorCreator generativeStorage, ILocalOperationManager localOperationManager)
        {
            _generativeStorage = generativeStorage;
            _localOperationManager = localOperationManager;
        }

        public void StartLocalHistory(int? sizeLocalHistory = default)
        {
            _localOperationManager.StartLocalHistory(sizeLocalHistory);
            // An empty string casts to null, so the current info is cleared and no event fires;
            // the zero-margin entry below then becomes the baseline and adds no undo step.
            StateChanged(string.Empty);
            AddResizeExpandOperationToUndoRedo(new Thickness(0, 0, 0, 0));
        }

        public void FinishLocalHistory()
        {
            _localOperationManager.FinishLocalHistory();
        }

        public void AddResizeExpandOperationToUndoRedo(Thickness expand)
        {
            // Resize entries have no state id, an empty size and a null prompt.
            GenExpandHistoryInfo newHistoryInfo = new GenExpandHistoryInfo(string.Empty, expand, IntSize.Empty, null);
            AddOperationToUndoRedo(newHistoryInfo);
        }

        public void AddExpandOperationToUndoRedo(IntSize size, string prompt)
        {
            // Expand entries reset the margins to zero and keep the processor state with the
            // requested size and prompt.
            GenExpandHistoryInfo newHistoryInfo = new GenExpandHistoryInfo(_generativeStorage.CurrentProcessor?.StoreState(), new Thickness(0, 0, 0, 0), size, prompt);

            AddOperationToUndoRedo(newHistoryInfo);
        }

        public void StateChanged(object state)
        {
            _currentHistoryInfo = state as GenExpandHistoryInfo;

            if (_currentHistoryInfo != null)
            {
                ExpandChanged?.Invoke(_currentHistoryInfo.Expand, _currentHistoryInfo.Size, _currentHistoryInfo.Prompt);
            }
        }

        public void StoreCurrentExpandState(IntSize size, string prompt)
        {
            // Keeps the current margins but swaps in fresh processor state, size and prompt
            // without adding an undo step.
            _currentHistoryInfo = new GenExpandHistoryInfo(_generativeStorage.CurrentProcessor?.StoreState(), _currentHistoryInfo.Expand, size, prompt);
        }

        public void SetIsBusy(bool isBusy)
        {
            _localOperationManager.IsBusy = isBusy;
        }

        private void AddOperationToUndoRedo(GenExpandHistoryInfo newHistoryInfo)
        {
            // Unlike the erase manager, any entry is added once a baseline exists, even one
            // without a state id.
            if (_currentHistoryInfo != null)
            {
                Memento<GenExpandHistoryInfo> memento = new Memento<GenExpandHistoryInfo>(_currentHistoryInfo);
                var operation = new LocalRevertibleOperation<GenExpandHistoryInfo>(new GenExpandStatefullModel(newHistoryInfo, this), memento);
                _localOperationManager.AddOperation<GenExpandHistoryInfo, IImageComposer>(operation, memento);
            }

            _currentHistoryInfo = newHistoryInfo;
        }
    }
}
