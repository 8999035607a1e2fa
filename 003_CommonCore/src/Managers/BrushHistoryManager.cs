using System;
using System.Collections.Generic;
using System.Linq;
using Common.ImageProcessing.Primitives;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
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
        // The found objects each tool has in the mask of the edit they were added to.
        private readonly Dictionary<MaskingType, List<AIMaskingObject>> _maskingObjects = new Dictionary<MaskingType, List<AIMaskingObject>>();
        private string _maskingEditKey;

        public BrushHistoryManager(IImageComposerStorage composerStorage, ILocalOperationManager localOperationManager,
            IEventAggregator eventAggregator)
        {
            _composerStorage = composerStorage;
            _localOperationManager = localOperationManager;
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        public event Action ImageHistoryStepChanged;

        public event Action<LocalHistoryStepEventArgs> LocalHistoryStepChanged;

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

        /// <summary>
        /// The object joins the objects its tool has in the mask; the step recorded tells them on.
        /// </summary>
        public void AddMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject)
        {
            FollowCurrentEdit();
            if (!_maskingObjects.TryGetValue(maskingType, out List<AIMaskingObject> objects))
            {
                _maskingObjects[maskingType] = objects = new List<AIMaskingObject>();
            }
            if (!objects.Contains(maskingObject))
            {
                objects.Add(maskingObject);
            }
            AddMaskingStep(maskingType);
        }

        public void AddRemoveMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject)
        {
            FollowCurrentEdit();
            if (_maskingObjects.TryGetValue(maskingType, out List<AIMaskingObject> objects))
            {
                objects.Remove(maskingObject);
            }
            AddMaskingStep(maskingType);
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

        /// <summary>
        /// Another layer's or edit's mask starts with no found objects.
        /// </summary>
        private void FollowCurrentEdit()
        {
            ILayerModel layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            string key = layer?.Id + "/" + layer?.GetCurrentEdit()?.Id;
            if (key != _maskingEditKey)
            {
                _maskingObjects.Clear();
                _maskingEditKey = key;
            }
        }

        private void AddMaskingStep(MaskingType maskingType)
        {
            AddOperation(maskingType);
            var step = _maskingObjects.ToDictionary(x => x.Key, x => (IReadOnlyList<AIMaskingObject>)x.Value.ToList());
            LocalHistoryStepChanged?.Invoke(new MaskingLocalHistoryStepEventArgs(step));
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
