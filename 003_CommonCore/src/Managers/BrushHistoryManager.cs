using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Prism.Events;

namespace Common.Core.Managers
{
    /// <summary>
    /// The document history of mask drawing: each step restores the current edit, mask included,
    /// as it was when drawing into its mask began (or as the step before left it), or in the Layers
    /// tool the layer's own mask; a gradient waits as the step of the mask it was drawn into until
    /// its mode is left or an undo or redo comes; a painting tool's strokes go to the local history
    /// while it is open.
    /// </summary>
    public class BrushHistoryManager : IBrushHistoryManager
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly ILocalOperationManager _localOperationManager;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IImageOperationManager _imageOperations;
        private string _editStateId;
        // The mask whose state _editStateId holds (MaskKey), and whether it is a layer's own.
        private string _editStateMaskKey;
        private bool _isEditStateLayerMask;
        // The found objects each tool has in the mask of the edit they were added to.
        private readonly Dictionary<MaskingType, List<AIMaskingObject>> _maskingObjects = new Dictionary<MaskingType, List<AIMaskingObject>>();
        private string _maskingEditKey;

        public BrushHistoryManager(IImageComposerStorage composerStorage, ILocalOperationManager localOperationManager,
            IEventAggregator eventAggregator, ICurrentInstrumentStorage instrumentStorage = null, IImageOperationManager imageOperations = null)
        {
            _composerStorage = composerStorage;
            _localOperationManager = localOperationManager;
            _instrumentStorage = instrumentStorage;
            _imageOperations = imageOperations;
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        public event Action ImageHistoryStepChanged;

        public event Action<LocalHistoryStepEventArgs> LocalHistoryStepChanged;

        public bool HasPendingOperation { get; set; }

        /// <summary>
        /// A luminosity or colour range visit, recorded as its view is left, is a step of the mask
        /// kept as it began, as a waiting gradient is.
        /// </summary>
        public void AddOperation(MaskingType maskingType)
        {
            FollowCurrentEdit();
            AddOperation(MaskingStep(), maskingType is MaskingType.Luminosity or MaskingType.ColorSelection);
        }

        public void AddPendingOperation()
        {
            if (HasPendingOperation)
            {
                HasPendingOperation = false;
                FollowCurrentEdit();
                AddOperation(MaskingStep(), true);
            }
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

        public void KeepCurrentMask()
        {
            var composer = _composerStorage.CurrentImageComposer;
            _editStateMaskKey = MaskKey(composer?.CurrentLayer);
            _isEditStateLayerMask = IsLayerMask;
            _editStateId = IsLayerMask ? composer?.StoreMask() : composer?.CurrentLayer?.StoreCurrentEdit();
        }

        public void StartLocalHistory()
        {
            KeepCurrentMask();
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

        private bool IsLayerMask => _instrumentStorage?.CurrentInstrument?.FilterType == FilterType.Layers;

        /// <summary>
        /// The mask drawn into: the layer's own in the Layers tool, else its current edit's.
        /// </summary>
        private string MaskKey(ILayerModel layer) => IsLayerMask ? layer?.Id : layer?.Id + "/" + layer?.GetCurrentEdit()?.Id;

        private IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> MaskingStep()
        {
            return _maskingObjects.ToDictionary(x => x.Key, x => (IReadOnlyList<AIMaskingObject>)x.Value.ToList());
        }

        private void AddOperation(IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> objectsBefore, bool isKeptMask = false)
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return;
            }

            // Undoing the step restores the edit (the layer's mask) stored from this mask by the step
            // before or when drawing into it began (without one, undo restores nothing) and the found
            // objects the mask had before it; redoing brings back the ones it has now. A waiting
            // gradient's or a visit's step is of the mask kept as it began when that is a layer's own,
            // though the Layers tool has closed or another layer is current since.
            var objectsAfter = MaskingStep();
            string editKey = _maskingEditKey;
            bool isLayerMask = isKeptMask ? _isEditStateLayerMask : IsLayerMask;
            string maskKey = isKeptMask && isLayerMask ? _editStateMaskKey : MaskKey(composer.CurrentLayer);
            string stateBefore = maskKey == _editStateMaskKey ? _editStateId : null;
            Action<bool> stepReached = redone => ReachMaskingStep(redone ? objectsAfter : objectsBefore, editKey);
            if (isLayerMask)
            {
                string maskAfter = composer.StoreMask();
                _imageOperations?.RecordActionWithoutExecute(() => RestoreLayerMask(composer, maskAfter, maskKey, () => stepReached(true)),
                    () => RestoreLayerMask(composer, stateBefore, maskKey, () => stepReached(false)));
            }
            else
            {
                composer.RecordRestoreEdit(stateBefore, stepReached);
            }
            KeepCurrentMask();
        }

        /// <summary>
        /// The image's state is written out; the next step's undo returns to the layer's mask restored.
        /// </summary>
        private Task RestoreLayerMask(IImageComposer composer, string maskId, string maskKey, Action stepReached)
        {
            if (!string.IsNullOrEmpty(maskId))
            {
                composer.RestoreMask(maskId);
                composer.DumpState();
            }
            _editStateId = maskId;
            _editStateMaskKey = maskKey;
            _isEditStateLayerMask = true;
            stepReached();
            return Task.CompletedTask;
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
        /// After an undo or redo the next step restores the edit as the step reached left it (in the
        /// Layers tool a layer mask step's undo or redo keeps the mask it restored).
        /// </summary>
        private void OnStepChanging(bool isChanging)
        {
            if (!isChanging)
            {
                if (!IsLayerMask)
                {
                    KeepCurrentMask();
                }
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
