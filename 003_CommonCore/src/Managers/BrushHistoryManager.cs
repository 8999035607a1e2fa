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
            FollowCurrentEdit();
            AddOperation(MaskingStep());
        }

        /// <summary>
        /// The object joins the objects its tool has in the mask; the step recorded tells them on.
        /// </summary>
        public void AddMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject)
        {
            FollowCurrentEdit();
            var objectsBefore = MaskingStep();
            if (!_maskingObjects.TryGetValue(maskingType, out List<AIMaskingObject> objects))
            {
                _maskingObjects[maskingType] = objects = new List<AIMaskingObject>();
            }
            if (!objects.Contains(maskingObject))
            {
                objects.Add(maskingObject);
            }
            AddMaskingStep(objectsBefore);
        }

        public void AddRemoveMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject)
        {
            FollowCurrentEdit();
            var objectsBefore = MaskingStep();
            if (_maskingObjects.TryGetValue(maskingType, out List<AIMaskingObject> objects))
            {
                objects.Remove(maskingObject);
            }
            AddMaskingStep(objectsBefore);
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

        private IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> MaskingStep()
        {
            return _maskingObjects.ToDictionary(x => x.Key, x => (IReadOnlyList<AIMaskingObject>)x.Value.ToList());
        }

        private void AddOperation(IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> objectsBefore)
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return;
            }

            // Undoing the step restores the edit stored by the step before (without one, undo
            // restores nothing) and the found objects the mask had before it; redoing brings back
            // the ones it has now.
            var objectsAfter = MaskingStep();
            string editKey = _maskingEditKey;
            composer.RecordRestoreEdit(_editStateId, redone => ReachMaskingStep(redone ? objectsAfter : objectsBefore, editKey));
            _editStateId = composer.CurrentLayer.StoreCurrentEdit();
        }

        private void AddMaskingStep(IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> objectsBefore)
        {
            AddOperation(objectsBefore);
            LocalHistoryStepChanged?.Invoke(new MaskingLocalHistoryStepEventArgs(MaskingStep()));
        }

        private void ReachMaskingStep(IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> step, string editKey)
        {
            _maskingEditKey = editKey;
            _maskingObjects.Clear();
            foreach (var objects in step)
            {
                _maskingObjects[objects.Key] = objects.Value.ToList();
            }
            LocalHistoryStepChanged?.Invoke(new MaskingLocalHistoryStepEventArgs(step));
        }

        /// <summary>
        /// After an undo or redo the next step restores the edit as the step reached left it.
        /// </summary>
        private void OnStepChanging(bool isChanging)
        {
            if (!isChanging)
            {
                _editStateId = _composerStorage.CurrentImageComposer?.CurrentLayer?.StoreCurrentEdit();
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
