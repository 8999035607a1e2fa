using System;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Prism.Events;

namespace Common.Core.Managers
{
    /// <summary>
    /// The document history of mask drawing: each step restores the current edit, mask included,
    /// as the step before left it; a painting tool's strokes go to the local history while it is open.
    /// </summary>
    public class BrushHistoryManager : IBrushHistoryManager
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly ILocalOperationManager _localOperationManager;
        private string _editStateId;

        public BrushHistoryManager(IImageComposerStorage composerStorage, ILocalOperationManager localOperationManager,
            IEventAggregator eventAggregator)
        {
            _composerStorage = composerStorage;
            _localOperationManager = localOperationManager;
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        public event Action ImageHistoryStepChanged;

        public void AddOperation(MaskingType maskingType)
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return;
            }

            // Undoing the step restores the edit stored by the step before; without one, undo
            // restores nothing.
            composer.RecordRestoreEdit(_editStateId);
            _editStateId = composer.CurrentLayer.StoreCurrentEdit();
        }

        public void StartLocalHistory()
        {
            _editStateId = _composerStorage.CurrentImageComposer?.CurrentLayer?.StoreCurrentEdit();
            _localOperationManager.StartLocalHistory();
        }

        public void FinishLocalHistory()
        {
            _localOperationManager.FinishLocalHistory();
        }

        private void OnStepChanging(bool isChanging)
        {
            if (!isChanging)
            {
                _editStateId = null;
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
