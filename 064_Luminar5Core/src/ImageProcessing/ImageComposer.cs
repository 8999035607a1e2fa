/*
 * Wraps one image's processing composer for the rest of the app. It keeps a list of layer models
 * copied from the composer and turns layer, edit, preset, revert and parameter changes into
 * undo/redo handler pairs recorded with the history service. It also re-raises the composer's
 * render, mask, crop, detection and export callbacks as its own events. Most changes end in
 * DumpState, which counts a dump and asks the composer to dump. The composer's StateChanged
 * callback is then saved through the state manager on a thread-pool task. A shutdown flag, set
 * once, turns several finishing calls into no-ops, and CleanComposer detaches the callbacks the
 * constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Core;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Core.Services.ImageProcessing;
using Common.Image.Events;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Common.LayerDetection;
using Common.ImageProcessing.Interfaces;
using Common.ImageProcessing.Parameters;
using Common.ImageProcessing.Parameters.PropertyDescriptor;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.LayersEvents;
using Common.Infrastructure.Events.UndoRedoEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Tools;
using Common.Localizer.Helpers;
using Common.UI.Events;
using Common.UI.Events.SystemEvents;
using Common.Web.Helpers;

using DBCoreWinWrapper;

using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

using Luminar5.Core.Layers;

using Prism.Events;

using ICropAdjustment = Common.ImageProcessing.Primitives.ICropAdjustment;
using ILayer = Common.ImageProcessing.Base.ILayer;

namespace Luminar5.Core.ImageProcessing
{
    /// <summary>
    /// Every composer callback attached in the constructor is detached in CleanComposer, except
    /// StateChanged, which Dispose detaches. A new subscription needs its removal added to one of
    /// those two methods, or the composer keeps a reference to this wrapper.
    /// </summary>
    public class ImageComposer : IImageComposer
    {
        /// <summary>
        /// The wrapped composer. Layer, edit, mask, render and export calls go through it, and the
        /// snapshot IDs returned by its StoreState are what the preset and revert history handlers
        /// later pass to RestoreState.
        /// </summary>
        private readonly IComposer _composer;
        /// <summary>
        /// Taken from the render manager in the constructor, so it is null when no render manager
        /// was passed. GetMoveContext and GenerateDataWithoutCrop read visible-rect and
        /// fit-to-screen sizes from it.
        /// </summary>
        private readonly IImageState _imageState;
        private readonly IRenderManager _renderManager;
        private readonly IDAMImageModel _imageModel;
        private readonly IImageOperationManager _historyService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// Counts state dumps. DumpState adds to it, WaitUpdateStateAsync and SaveLastStateAsync
        /// wait on its last dump, and OnStateChanged hands it to the state manager with each
        /// composer state.
        /// </summary>
        private readonly DumpCounter _dumpCounter;
        private readonly IPerformanceLogger _logger;
        private readonly IHistoryNavigator _historyNavigator;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Kept so CleanComposer can unsubscribe the monitor colour-profile handler that
        /// PrepareForRendering registers.
        /// </summary>
        private SubscriptionToken _colorProfileChangedToken;
        /// <summary>
        /// Filled by OnCropEntered with the image the composer reports when crop mode starts.
        /// </summary>
        private ICommonImageInfo _imageInfoWithoutCrop;
        /// <summary>
        /// Replaced only when a new result is not Equal to the current one, so
        /// ImageClassificationChanged fires only on a real change.
        /// </summary>
        private ImageClassificationResults _imageClassificationResults;

        /// <summary>
        /// Baseline image state captured in the constructor. SaveLastStateAsync compares it with
        /// the model's current state, and UpdatSavedImageState moves it to the current state.
        /// </summary>
        private IDBImageStateWrapper _primarilyState;
        /// <summary>
        /// Each guard flag is set by its Begin or Start call and cleared by its Finish call. The
        /// Finish calls only reach the composer while the flag is set, so a Finish without a Begin
        /// does nothing.
        /// </summary>
        private bool _isDrawingActive;
        private bool _isStrokeStarted;
        private bool _isCloneAndStampActive;
        /// <summary>
        /// Cached by GenerateDataWithoutCrop and returned by GetCurrentCropDescription.
        /// SetCropDescription does not refresh it; GetFinalCropDescription asks the composer
        /// instead.
        /// </summary>
        private ICropAdjustment _cropDescription;
        /// <summary>
        /// Set to true by preset, merge and layer actions, and set to false only in the
        /// constructor. HasNewChanges therefore reports whether any such action has happened since
        /// this wrapper was built.
        /// </summary>
        private bool _hasChanges;
        /// <summary>
        /// While true, DumpState neither counts a dump nor asks the composer to dump;
        /// StopDumpStates and StartDumpStates toggle it.
        /// </summary>
        private bool _ignoreDumpState;
        /// <summary>
        /// Lazy cache behind BaseLayer. CreateLayers clears it because rebuilding the list replaces
        /// every layer model object.
        /// </summary>
        private ILayerModel _baseLayer;
        /// <summary>
        /// Snapshot ID from CacheCurrentState. ResetPreset restores it when it is set, and Dispose
        /// clears it.
        /// </summary>
        private string _storedStateId;
        /// <summary>
        /// Set once by ShutDown or ForceShutDown. It blocks later finishing, tool and context calls
        /// from reaching the composer, and makes HasChanges answer true.
        /// </summary>
        private bool _isShutDown;

        /// <summary>
        /// Falls back to true when there is no image model or no current state.
        /// </summary>
        public bool IsOriginalImageState
        {
            get => _imageModel?.CurrentState?.IsOriginal ?? true;
        }

        /// <summary>
        /// Returns an array copy, so the caller's collection does not follow later inserts,
        /// removals or rebuilds of the internal list.
        /// </summary>
        public IReadOnlyCollection<ILayerModel> GetLayers() => _layers?.ToArray();

        /// <summary>
        /// SetCurrentLayer changes this and raises CurrentLayerChanged. The constructor,
        /// UpdateStateAndRaiseEvents and Dispose assign it directly, with no event.
        /// </summary>
        public ILayerModel CurrentLayer
        {
            get;
            private set;
        }

        public ICacheManager CacheManager
        {
            get;
        }

        public IDAMCatalogPathsProvider CatalogPathsProvider
        {
            get;
        }

        public ICommonImageInfo ImageInfoWithoutCrop => _imageInfoWithoutCrop;

        /// <summary>
        /// Set by the composer's layer-detection callback and reset to null by every
        /// FinishCurrentEdit call.
        /// </summary>
        public ILayerDetection LayerDetection
        {
            get;
            set;
        }

        public ImageClassificationResults ImageClassificationResults => _imageClassificationResults;

        public bool IsDrawingActive => _isDrawingActive;

        public bool IsCurrentLayerInRawMode => CurrentLayer?.IsRawMode ?? false;

        /// <summary>
        /// Treated as raw when no image model is present.
        /// </summary>
        public bool IsImageRaw
        {
            get => _imageModel?.IsRaw ?? true;
        }

        public bool IsImageTutorial
        {
            get => _imageModel?.IsImageTutorial ?? false;
        }

        public int TutorialId => _imageModel?.TutorialId ?? 0;

        public string OriginalImagePath
        {
            get => _imageModel?.GetImagePath();
        }

        public string ImageGuid => _imageModel?.Guid ?? string.Empty;

        /// <summary>
        /// Read once from the composer in the constructor.
        /// </summary>
        public string MiplImageId
        {
            get;
        }

        public bool IsComposerInProgress
        {
            get;
            set;
        }

        public IPresetPreviewGenerator PresetPreviewGenerator
        {
            get;
            set;
        }

        /// <summary>
        /// Found once among the current layer models and cached until CreateLayers clears the
        /// cache.
        /// </summary>
        public ILayerModel BaseLayer => _baseLayer ??= GetLayers()?.FirstOrDefault(x => x.IsBaseLayer);

        /// <summary>
        /// Yields 0 when there is no current layer or its ID is empty; otherwise it reads the
        /// metadata for that layer on each access.
        /// </summary>
        public float ISO => !string.IsNullOrEmpty(CurrentLayer?.Id) ? GetMetadata(CurrentLayer.Id).ISO : 0;

        public List<string> StateResources => _imageModel.StateResources;

        /// <summary>
        /// Set by both render callbacks to the compare image when one is supplied, otherwise to the
        /// rendered image.
        /// </summary>
        public ICommonImageInfo OriginalImage
        {
            get;
            private set;
        }

        /// <summary>
        /// These events republish composer callbacks through the private On… handlers below, so UI
        /// code subscribes here rather than to the composer.
        /// </summary>
        public event Action<CreatedImageState> StateChanged;
        public event Action<PresetInfo> PresetCreated;
        public event Action PresetApplied;
        public event Action StateRestored;
        public event Action<ProcessingStatusEnum, string> PresetApplyingStatusChanged;
        public event Action<RenderImageArgs> ImageDataChanged;
        public event Action<RenderImageArgs> LowImageDataChanged;
        public event Action<IImageHistogram> HistogramChanged;
        public event Action<ICommonImageInfo> DepthMaskChanged;
        public event Action<ICommonImageInfo> ColorPickerImageDataChanged;
        public event Action<IExportImageInfo> ExportRequested;
        public event Action<bool, string> ExportStatusRequested;
        public event Action<ICommonImageInfo> CropEntered;
        public event Action<float> AutoHorizonAngleChanged;
        public event Action<IntRect> AutoCropRectChanged;
        public event Action<IReadOnlyCollection<AIMaskingObject>> AiMaskingObtained;
        public event Action<bool> LuminosityMaskInitialized;
        public event Action<bool> ColorSelectionMaskInitialized;
        public event Action<bool> SmartObjectMaskInitialized;
        public event Action<IReadOnlyCollection<AIMaskingObject>> BackgroundRemovalObtained;
        public event Action<bool> HasAiObjectObtained;
        public event Action DetectionChanged;
        public event Action ImageClassificationChanged;
        public event Action LayerReseted;
        public event Action<string> LayerEnabled;
        public event Action<string> LayerDisabled;
        public event Action CurrentEditChanged;
        public event Action<CurrentLayerChangedEventArgs> CurrentLayerChanged;
        public event Action CropResultReceived;
        public event Action BackgroundRemoved;
        public event Action MaskBackgroundRemoved;
        public event Action DrawingFinished;
        public event Action<string> EditResurrect;
        public event Action<string> EditRemoved;
        public event Action<bool> ColorSelctionMaskInitialized;
        public event Action CropChanged;

        /// <summary>
        /// Layer models mirrored from the composer's layer info, in composer order. Many history
        /// handlers rebuild the list with CreateLayers; others insert, remove or move models in
        /// place so indices stay in step with the composer.
        /// </summary>
        private IList<ILayerModel> _layers = new List<ILayerModel>();

        /// <summary>
        /// Only the catalog paths provider and cache manager are null-checked here; the render
        /// manager and image model may be null, and the members that use them check for that.
        /// </summary>
        public ImageComposer(IComposer composer, IRenderManager renderManager, IDAMImageModel imageModel, IImageOperationManager historyService,
            IHistoryNavigator historyNavigator, IDAMCatalogPathsProvider catalogPathsProvider,
            ICacheManager cacheManager, IEventAggregator eventAggregator, IStateManager stateManager, IProcessingStatusReporter processingStatusReporter, IDispatcher dispatcher)
        {
            _logger = Common.Infrastructure.Logics.Loggers.LoggersFactory.CreatePerformanceLogger();
            CatalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            CacheManager = cacheManager.OrThrowIfNull(nameof(cacheManager));
            // Handlers are attached before _composer is assigned further down. The render and
            // histogram handlers test _composer for null before using it.
            composer.ImageDataChanged += OnImageDataChanged;
            composer.LowImageDataChanged += OnLowImageDataChanged;
            composer.HistogramChanged += OnHistogramChanged;
            composer.DepthMaskChanged += OnDepthMaskChanged;
            composer.StateChanged += OnStateChanged;
            composer.StateRestored += OnStateRestored;
            composer.ExportRequested += OnExportRequested;
            composer.ExportLogReceived += OnExportLogReceived;
            composer.ExportStatusRequested += OnExportStatusRequested;
            composer.CropEnterRequested += OnCropEntered;
            composer.CropFinishRequested += OnCropFinished;
            composer.MergeLayerFinishRequested += OnMergeLayerFinished;
            composer.ColorPickerImageDataChanged += OnColorPickerImageDataChanged;
            composer.LayerDetectionChanged += OnLayerDetectionChanged;
            composer.ImageClassificationChanged += OnImageClassificationChanged;
            composer.AutoHorizonAngleChanged += OnAutoHorizonAngleChanged;
            composer.AutoCropRectChanged += OnAutoCropRectChanged;
            composer.PresetCreated += OnPresetCreated;
            composer.PresetApplyingStatusChanged += OnPresetApplyingStatusChanged;
            composer.SetContextStatusChanged += OnSetContextStatusChanged;
            composer.StrokeFinished += OnStrokeFinished;
            composer.BrushRendered += OnBrushRendered;
            composer.DrawingFinished += OnDrawingFinished;
            composer.AiMaskingObtained += OnAiMaskingObtained;
            composer.HasAiObjectObtained += OnHasAiObjectObtained;
            composer.BackgroundRemoved += OnBackgroundRemoved;
            composer.BackgroundRemovalObtained += OnBackgroundRemovalObtained;
            composer.MaskBackgroundRemoved += OnMaskBackgroundRemoved;
            composer.LuminosityMaskingInitialized += OnLuminosityMaskingInitialized;
            composer.ColorSelectionMaskingInitialized += OnColorSelectionMaskingInitialized;
            // The composer's SAM preview detection is surfaced as the SmartObjectMaskInitialized
            // event.
            composer.SAMPreviewsDetected += OnSmartObjectMaskInitialized; ;
            _composer = composer;
            _renderManager = renderManager;
            _imageState = renderManager?.ImageState;
            _imageModel = imageModel;
            _historyService = historyService;
            _eventAggregator = eventAggregator;
            _stateManager = stateManager;
            _historyNavigator = historyNavigator;
            _processingStatusReporter = processingStatusReporter;
            _dispatcher = dispatcher;
            // The layer list must exist before CurrentLayer is chosen, and both must come before
            // PrepareForRendering, which finishes the current edit of that first layer.
            _layers = CreateLayers();
            CurrentLayer = _layers.FirstOrDefault();
            MiplImageId = composer.GetMiplImageId();
            _dumpCounter = new DumpCounter();
            _hasChanges = false;
            // Recorded as the baseline that SaveLastStateAsync compares against.
            _primarilyState = imageModel?.CurrentState;
            PrepareForRendering();
        }

        /// <summary>
        /// Runs only with a render manager. It wires visible-area changes to RaiseUpdateComposer,
        /// subscribes to monitor colour-profile changes, and finishes the edit on the starting
        /// layer.
        /// </summary>
        private void PrepareForRendering()
        {
            if (_renderManager != null)
            {
                _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;

                _colorProfileChangedToken = _eventAggregator.GetEvent<MonitorColorProfileChanged>()
                    .Subscribe((payload) => OnColorProfileChanged(payload.ColorProfilePath));
                FinishCurrentEdit(CurrentLayer?.Id);
            }
        }

        /// <summary>
        /// With zero or one layer, it reports changes only if that layer has an edit that is not
        /// reset, or properties that are not default. Any second layer counts as a change. For
        /// example, a single layer with one reset edit and default properties gives false.
        /// </summary>
        public bool IsAnyChangesExist()
        {
            var layers = GetLayers();
            if (layers.Count <= 1)
            {
                return layers.Any(layer => layer.GetEdits().Any(edit => !edit.IsReseted) || !layer.HasDefaultProperties());
            }
            return true;
        }

        public bool HasNewChanges() => _hasChanges;

        /// <summary>
        /// Takes a composer snapshot before and after applying the preset, so undo and redo are
        /// plain snapshot restores followed by the same refresh.
        /// </summary>
        public void ApplyWhitePreset(PresetSettings settings, IEnumerable<string> lockedTools)
        {
            // Tells the render manager a render is starting before the preset changes the image.
            _renderManager?.RenderStarted();
            var undoStateId = _composer.StoreState();
            _composer.ApplyWhitePreset(settings, lockedTools);
            var redoStateId = _composer.StoreState();
            Task Redo()
            {
                _composer.RestoreState(redoStateId);
                var presetInfo = _composer.GetPresetInfo();
                UpdateAfterPresetApply();
                _eventAggregator.GetEvent<PresetUndoRedoExecute>().Publish(presetInfo);
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.RestoreState(undoStateId);
                var presetInfo = _composer.GetPresetInfo();
                UpdateAfterPresetApply();
                _eventAggregator.GetEvent<PresetUndoRedoExecute>().Publish(presetInfo);
                return Task.CompletedTask;
            }

            // The preset UUID is passed with the history entry alongside the two handlers.
            var uuid = _composer.GetPresetInfo().Uuid;
            // The preset is already applied above, so the history entry is recorded without
            // running Redo, and the refresh follows directly.
            _historyService.RecordActionWithoutExecute(Redo, Undo, uuid);
            UpdateAfterPresetApply();
        }

        /// <summary>
        /// Returns to the snapshot taken by CacheCurrentState and records a snapshot-based
        /// undo/redo pair, like ApplyWhitePreset.
        /// </summary>
        public void ResetPreset()
        {
            var undoStateId = _composer.StoreState();
            // With no cached snapshot, nothing is restored, and the undo and redo snapshots both
            // capture the same state.
            if (!string.IsNullOrEmpty(_storedStateId))
            {
                _composer.RestoreState(_storedStateId);
            }

            var redoStateId = _composer.StoreState();

            Task Redo()
            {
                _composer.RestoreState(redoStateId);
                var presetInfo = _composer.GetPresetInfo();
                UpdateAfterPresetApply();
                _eventAggregator.GetEvent<PresetUndoRedoExecute>().Publish(presetInfo);
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.RestoreState(undoStateId);
                var presetInfo = _composer.GetPresetInfo();
                UpdateAfterPresetApply();
                _eventAggregator.GetEvent<PresetUndoRedoExecute>().Publish(presetInfo);
                return Task.CompletedTask;
            }

            _historyService.RecordActionWithoutExecute(Redo, Undo);
            UpdateAfterPresetApply();
        }

        /// <summary>
        /// Rebuilds the layer models before finishing the edit on the first layer and raising
        /// PresetApplied, so handlers of that event see the new models. The dump comes last.
        /// </summary>
        private void UpdateAfterPresetApply()
        {
            _hasChanges = true;
            UpdateLayers();
            FinishCurrentEdit(CurrentLayer?.Id);
            PresetApplied?.Invoke();
            DumpState();
        }

        public float? GetPresetAmount() => _composer.GetPresetInfo().Amount;

        /// <summary>
        /// Snapshots the current state, size, layer and edit first, so the second handler can bring
        /// the adjusted image back and re-select where the user was.
        /// </summary>
        public void RevertToOriginal()
        {
            var originalStateId = _composer.StoreState();
            // Prefers the size the render storage currently holds, falling back to the model's
            // width and height.
            var imageSize = _renderManager?.ImageStorage?.ImageInfo?.CurrentImageSize ?? GetImageSize();
            var layerId = CurrentLayer?.Id;
            var currentEditId = CurrentLayer?.GetCurrentEdit()?.Id;

            // Inside this method, this local function hides the OriginalImage property. It
            // collapses any expanded instrument before resetting the composer, then applies the
            // model's full size.
            async Task OriginalImage()
            {
                await _historyNavigator.CollapseExpandedInstrumentAsync();
                _composer.ResetState();
                var originalImageSize = GetImageSize();
                UpdateStateAndRaiseEvents(originalImageSize);
            }

            Task AdjustedImage()
            {
                _composer.RestoreState(originalStateId);
                UpdateStateAndRaiseEvents(imageSize);
                _historyNavigator.SelectEdit(layerId, currentEditId);
                return Task.CompletedTask;
            }

            // OriginalImage takes the first slot, which other calls here fill with their redo
            // handler. Nothing in this method resets the composer outside that handler.
            _historyService.RecordAction(OriginalImage, AdjustedImage);
        }

        public void CreatePreset(SavePresetSettings settings)
        {
            _composer.CreatePreset(settings);
        }

        /// <summary>
        /// True only for a current layer with discarded edits, and only when the image is not in
        /// its original state.
        /// </summary>
        public bool IsCurrentLayerDiscardedEdits() => CurrentLayer != null && CurrentLayer.IsDiscardedEdits() && !IsOriginalImageState;

        private void OnExportRequested(IExportImageInfo exportImageInfo)
        {
            ExportRequested?.Invoke(exportImageInfo);
        }

        /// <summary>
        /// Export log text goes straight to technical analytics and raises no event here.
        /// </summary>
        private void OnExportLogReceived(string logData)
        {
            Analytics.SendTechnicalAsync(Common.Infrastructure.Enums.Analytics.TechnicalAnalyticsName.Export, logData);
        }

        private void OnExportStatusRequested(bool status, string performanceLog)
        {
            ExportStatusRequested?.Invoke(status, performanceLog);
        }

        public void ExportCurrentImageToDNG(string path, int rating, CancellationTokenSource tokenSource = null)
        {
            _composer.ExportCurrentImageToDNG(path, rating, tokenSource);
        }

        private void OnColorPickerImageDataChanged(ICommonImageInfo imageInfo)
        {
            ColorPickerImageDataChanged?.Invoke(imageInfo);
        }

        /// <summary>
        /// Shows a blocking progress message. On failure it is hidden at once; on success
        /// OnMergeLayerFinished hides it when the composer reports the merge done.
        /// </summary>
        public bool MergeLayers(List<string> layerIds)
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(TranslatorExtension.Translate("Merging Layers...")));
            var result = _composer.MergeLayers(layerIds);
            if (!result)
            {
                _eventAggregator.GetEvent<HideProgress>().Publish();
            }
            return result;
        }

        /// <summary>
        /// Runs on the dispatcher because it rebuilds the layer list and raises UI events in
        /// response to a composer callback.
        /// </summary>
        private void OnMergeLayerFinished()
        {
            _dispatcher.Invoke(() =>
            {
                // An empty ID means no merged layer came back, so only the progress is hidden.
                var layerId = _composer.FinalizeMergeLayers();
                if (layerId.IsNullOrEmpty())
                {
                    _eventAggregator.GetEvent<HideProgress>().Publish();
                    return;
                }

                // The layer list is rebuilt from the composer rather than patched, then the merged
                // layer is found by ID.
                _layers = CreateLayers();
                if (_layers.FirstOrDefault(layerModel => layerModel?.Id == layerId) is { } layer)
                {
                    // Captured so Redo can put the merged layer back at the same position.
                    var layerIndex = _layers.IndexOf(layer);
                    SetCurrentLayer(layer);
                    DumpState();


                    Task Redo()
                    {
                        _composer.ResurrectLayer(layerId, layerIndex);
                        _layers = CreateLayers();
                        DumpState();
                        _historyNavigator.SelectLayer(layerId);
                        _eventAggregator.GetEvent<LayerAdded>().Publish();
                        return Task.CompletedTask;
                    }

                    Task Undo()
                    {
                        _composer.RemoveLayer(layerId);
                        var currentLayer = _layers.FirstOrDefault(x => x.Id.Equals(layerId));
                        var currentLayerIndex = _layers.IndexOf(currentLayer);
                        _layers.Remove(currentLayer);
                        // Picks the neighbour after removal. With [A, B, M] and M removed from
                        // index 2, the list becomes [A, B] and index 1 selects B. Removing from
                        // index 0 selects the new index 1.
                        SetCurrentLayer(_layers[currentLayerIndex == 0 ? 1 : Math.Max(currentLayerIndex - 1, 0)]);
                        DumpState();
                        _eventAggregator.GetEvent<LayerRemoved>().Publish();
                        return Task.CompletedTask;
                    }

                    _hasChanges = true;
                    // The merge has already happened, so the entry is recorded without running
                    // Redo.
                    _historyService.RecordActionWithoutExecute(Redo, Undo);
                    _eventAggregator.GetEvent<LayerAdded>().Publish();
                }
                // Reached on every path where a merged ID came back, whether or not the layer was
                // found.
                _eventAggregator.GetEvent<HideProgress>().Publish();
            });
        }

        /// <summary>
        /// Builds a fresh model for each composer layer info; a null info collection yields an
        /// empty list.
        /// </summary>
        private List<ILayerModel> CreateLayers()
        {
            // The cached base layer belonged to the old models, so it is cleared before new ones
            // are made.
            _baseLayer = null;
            List<ILayerModel> result = new();
            var layers = _composer.GetLayersInfo();
            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    result.Add(new LayerModel(layer, _processingStatusReporter));
                }
            }
            return result;
        }

        /// <summary>
        /// Shared by both revert handlers. It resizes the render storage, dumps, rebuilds the
        /// layers, finishes the first layer's edit and publishes the preset info for UI reset.
        /// </summary>
        private void UpdateStateAndRaiseEvents(IntSize imageSize)
        {
            // Render view and storage size are switched before the dump, so the dump reflects the
            // new size.
            _renderManager?.SetRenderGLView(false);
            _renderManager?.ImageStorage.SetImageSize(imageSize);
            DumpState();
            // Preset info is read before the layer list is rebuilt and travels with the reset
            // event.
            var presetInfo = _composer.GetPresetInfo();
            _layers = CreateLayers();
            CurrentLayer = _layers.FirstOrDefault();
            FinishCurrentEdit(CurrentLayer.Id);
            CleanPresetPreviewComposer();
            _eventAggregator.GetEvent<ResetAdjustmentsUndoRedoExecute>().Publish(presetInfo);
        }

        /// <summary>
        /// Nothing outside the handlers moves anything, so both the composer move and the list move
        /// happen only when history runs Redo. Example: [A, B, C] with source 0 and destination 2
        /// gives [B, C, A], and Undo moves index 2 back to 0, giving [A, B, C].
        /// </summary>
        public void MoveLayers(int sourceIdx, int destinationId)
        {
            Task Redo()
            {
                _composer.MoveLayers(sourceIdx, destinationId);
                var layerModel = _layers[sourceIdx];
                _layers.Remove(layerModel);
                _layers.Insert(destinationId, layerModel);
                DumpState();
                _eventAggregator.GetEvent<LayerMoved>().Publish();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.MoveLayers(destinationId, sourceIdx);
                var layerModel = _layers[destinationId];
                _layers.Remove(layerModel);
                _layers.Insert(sourceIdx, layerModel);
                DumpState();
                _eventAggregator.GetEvent<LayerMoved>().Publish();
                return Task.CompletedTask;
            }

            _historyService.RecordAction(Redo, Undo);
        }

        /// <summary>
        /// The composer creates the layer at once. Its model is appended, becomes current, and a
        /// history entry is recorded without execution because the layer already exists.
        /// </summary>
        public void CreateLayer(string filePath, float opacity, IMiplBlendMode miplBlendMode, ScaleMode scaleMode)
        {
            ILayer layer = null;
            layer = _composer.CreateLayer(filePath, opacity, miplBlendMode, scaleMode);
            LayerModel redoLayer = new LayerModel(layer, filePath, _processingStatusReporter);
            _layers.Add(redoLayer);
            // Since the model was just appended, this equals the list's previous count. For
            // example, with two existing layers it is 2.
            var layerIndex = _layers.IndexOf(redoLayer);
            SetCurrentLayer(redoLayer);
            DumpState();

            Task Redo()
            {
                // Each replay wraps the same composer layer in a new model and inserts it at the
                // remembered index.
                var redoLayer = new LayerModel(layer, filePath, _processingStatusReporter);
                _composer.ResurrectLayer(redoLayer.Id, layerIndex);
                _layers.Insert(layerIndex, redoLayer);
                SetCurrentLayer(redoLayer);
                DumpState();
                _eventAggregator.GetEvent<LayerAdded>().Publish();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.RemoveLayer(layer.Id);
                var currentLayer = _layers.FirstOrDefault(x => x.Id.Equals(layer.Id));
                var currentLayerIndex = _layers.IndexOf(currentLayer);
                _layers.Remove(currentLayer);
                // Fallback after removal: with [A, B, N] and N removed from index 2, index 1
                // selects B; removing index 0 selects the new index 1.
                SetCurrentLayer(_layers[currentLayerIndex == 0 ? 1 : Math.Max(currentLayerIndex - 1, 0)]);
                DumpState();
                _eventAggregator.GetEvent<LayerRemoved>().Publish();
                return Task.CompletedTask;
            }

            // The creation already happened above, so history records the pair without running
            // Redo.
            _historyService.RecordActionWithoutExecute(Redo, Undo);
            _hasChanges = true;
            _eventAggregator.GetEvent<LayerAdded>().Publish();
        }

        /// <summary>
        /// The index is captured now so Undo can resurrect the layer at its old position.
        /// </summary>
        public void RemoveLayer(string layerId, string name)
        {
            var currentLayer = _layers.FirstOrDefault(x => x.Id.Equals(layerId));
            var layerIndex = _layers.IndexOf(currentLayer);

            Task Redo()
            {
                var layerModel = _layers.FirstOrDefault(x => x.Id.Equals(layerId));
                // The new current index is computed against the list before removal. With [A, B,
                // C], removing B (1) selects A (0), and removing A (0) selects B (1).
                var newCurrentLayerIdx = layerIndex == 0 ? 1 : Math.Max(layerIndex - 1, 0);
                _composer.RemoveLayer(layerId);
                // The new current layer is chosen while the removed model is still in the list, so
                // the index from the line above still points at the intended neighbour.
                SetCurrentLayer(_layers[newCurrentLayerIdx]);
                _layers.Remove(layerModel);
                DumpState();
                _eventAggregator.GetEvent<LayerRemoved>().Publish();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.ResurrectLayer(layerId, layerIndex);
                // After resurrection, the whole list is rebuilt from the composer instead of
                // inserting one model.
                _layers = CreateLayers();
                DumpState();
                _historyNavigator.SelectLayer(layerId);
                _eventAggregator.GetEvent<LayerAdded>().Publish();
                return Task.CompletedTask;
            }

            _hasChanges = true;
            _historyService.RecordAction(Redo, Undo);
            Analytics.Send(AnalyticsEventsEnum.LayerRemoved, name);
        }

        /// <summary>
        /// The composer makes the copy; the list is rebuilt to include it, and its position is
        /// remembered for Redo.
        /// </summary>
        public void DuplicateLayer(string layerId, string name)
        {
            var newLayerID = _composer.DuplicateLayer(layerId);
            _layers = CreateLayers();
            var currentLayer = _layers.FirstOrDefault(x => x.Id == newLayerID);
            var layerIndex = _layers.IndexOf(currentLayer);
            SetCurrentLayer(currentLayer);

            _eventAggregator.GetEvent<LayerAdded>().Publish();

            Task Redo()
            {
                _composer.ResurrectLayer(newLayerID, layerIndex);
                _layers = CreateLayers();
                _historyNavigator.SelectLayer(newLayerID);
                DumpState();
                _eventAggregator.GetEvent<LayerAdded>().Publish();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _composer.RemoveLayer(newLayerID);
                var layerModel = _layers.FirstOrDefault(x => x.Id.Equals(newLayerID));
                var newCurrentLayerIdx = _layers.IndexOf(layerModel);
                _layers.Remove(layerModel);
                SetCurrentLayer(_layers[newCurrentLayerIdx == 0 ? 1 : Math.Max(newCurrentLayerIdx - 1, 0)]);
                DumpState();
                _eventAggregator.GetEvent<LayerRemoved>().Publish();
                return Task.CompletedTask;
            }

            _hasChanges = true;
            _historyService.RecordActionWithoutExecute(Redo, Undo);
            Analytics.Send(AnalyticsEventsEnum.LayerAdd, name);
        }

        /// <summary>
        /// Marks the image as changed even when no model matches the ID; the event, dump and
        /// analytics run only for a match.
        /// </summary>
        public void DisableLayer(string layerId, string name)
        {
            _hasChanges = true;
            if (_layers?.FirstOrDefault(x => x.Id == layerId) is { } layerModel)
            {
                layerModel.Disable();
                LayerDisabled?.Invoke(layerId);
                DumpState();
                Analytics.Send(AnalyticsEventsEnum.LayerDisabled, name);
            }
        }

        public void EnabledLayer(string layerId, string name)
        {
            _hasChanges = true;
            if (_layers?.FirstOrDefault(x => x.Id == layerId) is { } layerModel)
            {
                layerModel.Enable();
                LayerEnabled?.Invoke(layerModel.Id);
                DumpState();
                Analytics.Send(AnalyticsEventsEnum.LayerEnabled, name);
            }
        }

        /// <summary>
        /// Before a new edit is added to a layer whose edits are discarded, the old collection is
        /// stored and the layer reset. The history handlers can then swap between the two
        /// collections.
        /// </summary>
        public IEditModel CreateEdit(ToolDescription toolDescription)
        {
            IEditModel resultEdit = null;
            if (CurrentLayer is { } layer)
            {
                var discardedEditCollectionId = string.Empty;
                var newEditCollectionId = string.Empty;
                // When there is a discarded collection, its stored ID decides which branch both
                // handlers take later.
                if (layer.IsDiscardedEdits())
                {
                    discardedEditCollectionId = layer?.StoreEditCollection();
                    layer?.ResetEditCollection();
                }

                // The edit is created immediately, and only its IDs are captured for the handlers.
                resultEdit = layer.CreateEdit(toolDescription);
                var layerId = layer.Id;
                var editId = resultEdit.Id;

                // The handler named Undo brings the edit back and goes first, as the step's redo;
                // the one named Redo takes it away again and is the step's undo.
                Task Redo()
                {
                    _historyNavigator.SelectLayer(layerId);
                    if (CurrentLayer is { } currentLayer)
                    {
                        if (currentLayer.GetEdits()?.FirstOrDefault(edit => edit.Id == editId) is { } edit)
                        {
                            if (!string.IsNullOrEmpty(discardedEditCollectionId))
                            {
                                // Shared closure state: this handler stores the new collection and
                                // records its ID, and the paired handler restores it. The pair
                                // therefore only swaps collections after this branch has run once.
                                newEditCollectionId = currentLayer?.StoreEditCollection();
                                currentLayer?.RestoreEditCollection(discardedEditCollectionId);
                            }
                            else
                            {
                                currentLayer.SetCurrentEdit(edit);
                                currentLayer.RemoveCurrentEdit();
                                EditRemoved?.Invoke(editId);
                            }
                            DumpState();
                        }
                    }
                    return Task.CompletedTask;
                }

                Task Undo()
                {
                    _historyNavigator.SelectLayer(layerId);
                    if (CurrentLayer is { } currentLayer)
                    {
                        if (!string.IsNullOrEmpty(newEditCollectionId))
                        {
                            currentLayer?.RestoreEditCollection(newEditCollectionId);
                        }
                        else
                        {
                            currentLayer.ResurrectAndApplyEdit(editId);
                            EditResurrect?.Invoke(editId);
                        }
                        _historyNavigator.SelectEdit(layerId, editId, true);
                        DumpState();
                    }
                    return Task.CompletedTask;
                }


                // Added to the history service's open transaction instead of recorded as its own
                // step.
                _historyService.AddActionToTransaction(Undo, Redo);
            }
            return resultEdit;
        }

        /// <summary>
        /// Does work only when the current layer has discarded edits. It stores that collection,
        /// resets the layer and opens a history transaction with handlers that swap the collections
        /// back and forth.
        /// </summary>
        public void RemoveInactiveEdits()
        {
            if (CurrentLayer is { } layer)
            {
                var layerId = layer.Id;
                if (layer.IsDiscardedEdits())
                {
                    var discardedEditCollectionId = layer?.StoreEditCollection();
                    layer?.ResetEditCollection();
                    var newEditCollectionId = string.Empty;

                    // Follows CreateEdit's convention: this handler restores the discarded
                    // collection and remembers the one it replaces for the paired handler.
                    Task Redo()
                    {
                        _historyNavigator.SelectLayer(layerId);
                        if (CurrentLayer is { } currentLayer)
                        {
                            if (!string.IsNullOrEmpty(discardedEditCollectionId))
                            {
                                newEditCollectionId = currentLayer.StoreEditCollection();
                                currentLayer.RestoreEditCollection(discardedEditCollectionId);
                            }
                        }
                        return Task.CompletedTask;
                    }

                    Task Undo()
                    {
                        _historyNavigator.SelectLayer(layerId);
                        if (CurrentLayer is { } currentLayer)
                        {
                            if (!string.IsNullOrEmpty(newEditCollectionId))
                            {
                                currentLayer.RestoreEditCollection(newEditCollectionId);
                            }
                        }
                        return Task.CompletedTask;
                    }

                    // Starts a transaction with these handlers, so later edit actions can be added
                    // to the same history step.
                    _historyService.StartTransaction(Undo, Redo);
                }
            }
        }

        /// <summary>
        /// Layer and edit IDs are taken now, and the removal itself happens in the handler. An edit
        /// is removed by making it current first.
        /// </summary>
        public void RemoveCurrentEdit()
        {
            var layerId = CurrentLayer?.Id;
            var editId = CurrentLayer?.GetCurrentEdit()?.Id;
            Task Redo()
            {
                if (CurrentLayer is { } currentLayer)
                {
                    if (currentLayer.GetEdits()?.FirstOrDefault(edit => edit.Id == editId) is { } edit)
                    {
                        currentLayer.SetCurrentEdit(edit);
                        currentLayer.RemoveCurrentEdit();
                        DumpState();
                    }
                }
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _historyNavigator.SelectLayer(layerId);
                if (CurrentLayer is { } currentLayer)
                {
                    currentLayer.ResurrectAndApplyEdit(editId);
                    _historyNavigator.SelectEdit(layerId, editId);
                    DumpState();
                }
                return Task.CompletedTask;
            }

            // Recorded with the removal in the first slot; no removal happens outside that
            // handler.
            _historyService.RecordAction(Redo, Undo);
        }

        /// <summary>
        /// Preview changes go straight to the layer without history or a dump. Committed changes
        /// become a history pair that re-selects the edit, applies the new or old value, notifies
        /// the navigator and dumps.
        /// </summary>
        public void SetEffectParameter(string effectName, string paramName, float newValue, float oldValue, object newOptionalData, object oldOptionalData, bool isPreview)
        {
            if (isPreview)
            {
                CurrentLayer?.SetEffectParameter(effectName, paramName, newValue, newOptionalData);
                return;
            }

            // Captured so the undo handler can tell the navigator whether this edit was created in
            // the current history step.
            var isEditCreated = _historyService.IsEditCreated;
            var layerId = CurrentLayer?.Id;
            var editId = CurrentLayer?.GetCurrentEdit()?.Id;

            Task Redo()
            {
                _historyNavigator.SelectEdit(layerId, editId);
                CurrentLayer?.SetEffectParameter(effectName, paramName, newValue, newOptionalData);
                _historyNavigator.EditUpdated(editId);
                DumpState();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _historyNavigator.SelectEdit(layerId, editId, isEditCreated);
                CurrentLayer?.SetEffectParameter(effectName, paramName, oldValue, oldOptionalData);
                _historyNavigator.EditUpdated(editId);
                DumpState();
                return Task.CompletedTask;
            }

            // The new value reaches the layer only through Redo; this method does not apply it
            // directly.
            _historyService.RecordAction(Redo, Undo);
        }

        /// <summary>
        /// Float-only overload that passes null optional data for both the new and old values.
        /// </summary>
        public void SetEffectParameter(string effectName, string paramName, float newValue, float oldValue, bool isPreview)
        {
            SetEffectParameter(effectName, paramName, newValue, oldValue, null, null, isPreview);
        }

        /// <summary>
        /// Batch form of SetEffectParameter: each tuple is passed to the layer together, and the
        /// old list restores them on undo.
        /// </summary>
        public void SetEffectParameters(List<Tuple<string, string, float>> parameters, List<Tuple<string, string, float>> oldParameters, bool isPreview)
        {
            if (isPreview)
            {
                CurrentLayer?.SetEffectParameters(parameters);
                return;
            }

            var isEditCreated = _historyService.IsEditCreated;
            var layerId = CurrentLayer?.Id;
            var editId = CurrentLayer?.GetCurrentEdit()?.Id;

            Task Redo()
            {
                _historyNavigator.SelectEdit(layerId, editId);
                CurrentLayer?.SetEffectParameters(parameters);
                _historyNavigator.EditUpdated(editId);
                DumpState();
                return Task.CompletedTask;
            }

            Task Undo()
            {
                _historyNavigator.SelectEdit(layerId, editId, isEditCreated);
                CurrentLayer?.SetEffectParameters(oldParameters);
                _historyNavigator.EditUpdated(editId);
                DumpState();
                return Task.CompletedTask;
            }

            _historyService.RecordAction(Redo, Undo);
        }

        /// <summary>
        /// Saves the edit before resetting it, so RecordRestoreEdit can pair that snapshot with one
        /// taken after the reset.
        /// </summary>
        public void ResetCurrentEdit(string layerId)
        {
            var oldEditStateId = CurrentLayer?.StoreCurrentEdit();
            CurrentLayer?.ResetCurrentEdit(false);
            RecordRestoreEdit(oldEditStateId);
            // The navigator is told about whichever edit is current after the reset.
            _historyNavigator.EditUpdated(CurrentLayer?.GetCurrentEdit()?.Id);
        }

        /// <summary>
        /// Wraps caller-supplied undo and redo so the right layer and edit are selected before each
        /// runs. Redo also tells the navigator the edit was updated. The arguments go in the same
        /// Undo-then-Redo order CreateEdit uses.
        /// </summary>
        public void RecordEditAction(Func<Task> undo, Func<Task> redo)
        {
            var layerId = CurrentLayer?.Id;
            var editId = CurrentLayer?.GetCurrentEdit()?.Id;
            var isEditCreated = _historyService.IsEditCreated;

            async Task Undo()
            {
                _historyNavigator.SelectEdit(layerId, editId, isEditCreated);
                await undo();
            }

            async Task Redo()
            {
                _historyNavigator.SelectEdit(layerId, editId, false);
                await redo();
                _historyNavigator.EditUpdated(editId);
            }

            _historyService.RecordAction(Undo, Redo);
        }

        /// <summary>
        /// Records a step between a given earlier snapshot of the current edit and a snapshot taken
        /// now. The callback gets true after redo and false after undo.
        /// </summary>
        public void RecordRestoreEdit(string oldEditStateId, Action<bool> stepReached = null)
        {
            var isEditCreated = _historyService.IsEditCreated;
            var layerId = CurrentLayer?.Id;
            var editId = CurrentLayer?.GetCurrentEdit()?.Id;
            // Nothing is recorded when there is no current edit.
            if (!string.IsNullOrEmpty(editId))
            {
                var newStateId = CurrentLayer?.StoreCurrentEdit();
                async Task Redo()
                {
                    await RestoreEditAsync(layerId, editId, newStateId, false);
                    stepReached?.Invoke(true);
                }

                async Task Undo()
                {
                    await RestoreEditAsync(layerId, editId, oldEditStateId, isEditCreated);
                    stepReached?.Invoke(false);
                }

                // The edit already holds its new state, so the step is recorded without running
                // Redo.
                _historyService.RecordActionWithoutExecute(Redo, Undo);
            }
        }

        /// <summary>
        /// Raises LayerReseted even when the layer passed is null.
        /// </summary>
        public void ResetLayer(ILayerModel layer)
        {
            layer?.ResetEdits();
            LayerReseted?.Invoke();
        }

        public ImgMetadata GetMetadata(string layerId)
        {
            return _composer.GetMetadata(layerId);
        }

        /// <summary>
        /// Returns IntSize.Empty when there is no image model; otherwise the model's full width and
        /// height.
        /// </summary>
        public IntSize GetImageSize()
        {
            if (_imageModel == null)
            {
                return IntSize.Empty;
            }
            return new IntSize(_imageModel.Width, _imageModel.Height);
        }

        /// <summary>
        /// Decides whether state saves count as changed. It returns true with no layers, after
        /// shutdown, with more than one layer, or when the check throws. For one layer, raw mode
        /// ignores reset edits, while non-raw mode counts any edit at all.
        /// </summary>
        private bool HasChanges()
        {
            try
            {
                var layers = GetLayers();
                var layerModel = layers?.FirstOrDefault();
                if (layerModel == null || _isShutDown || layers.Count > 1)
                {
                    return true;
                }

                if (layerModel.IsRawMode)
                {
                    return layerModel.GetEdits().Any(edit => !edit.IsReseted) || !layerModel.HasDefaultProperties();
                }

                // Example: one non-raw layer holding a single reset edit with default properties
                // gives true here, while the same layer in raw mode gives false.
                return layerModel.GetEdits().Any() || !layerModel.HasDefaultProperties();
            }
            catch (Exception e)
            {
                Log.Info("Error checking composer state. " + e.Message);
                return true;
            }
        }

        private void OnColorProfileChanged(string profile)
        {
            _composer.SetColorProfile(profile);
        }

        /// <summary>
        /// When nobody has subscribed yet, frames are parked on the composer's initial-image
        /// properties and the method returns. Once a subscriber exists, frames are forwarded and
        /// those properties cleared.
        /// </summary>
        private void OnImageDataChanged(ICommonImageInfo imageInfo, ICommonImageInfo compareImage)
        {
            OriginalImage = compareImage ?? imageInfo;
            if (_composer != null)
            {
                _logger.WriteRenderHighLogEnd();
                if (ImageDataChanged == null)
                {
                    _composer.InitialImage = imageInfo;
                    _composer.InitialCompareImage = compareImage;
                    return;
                }
                var renderArgs = new RenderImageArgs(_imageModel?.Guid, imageInfo, compareImage, WrapRenderResultStatusEnum.NoError);
                ImageDataChanged?.Invoke(renderArgs);
                _composer.InitialImage = null;
                _composer.InitialCompareImage = null;
            }
        }

        /// <summary>
        /// Low-resolution counterpart of OnImageDataChanged, with the same park-or-forward rule for
        /// the initial low-res properties.
        /// </summary>
        private void OnLowImageDataChanged(ICommonImageInfo imageInfo, ICommonImageInfo compareInfo)
        {
            OriginalImage = compareInfo ?? imageInfo;
            if (_composer != null)
            {
                _logger.WriteRenderLowLogEnd();
                if (LowImageDataChanged == null)
                {
                    _composer.InitialLowRes = imageInfo;
                    _composer.InitialCompareLowRes = compareInfo;
                    return;
                }
                var renderArgs = new RenderImageArgs(_imageModel?.Guid, imageInfo, compareInfo, WrapRenderResultStatusEnum.NoError);
                LowImageDataChanged?.Invoke(renderArgs);
                _composer.InitialLowRes = null;
                _composer.InitialCompareLowRes = null;
            }
        }

        /// <summary>
        /// Same park-or-forward rule for histograms: with no subscriber the histogram is kept on
        /// the composer; once one exists it is forwarded and the kept value cleared.
        /// </summary>
        private void OnHistogramChanged(IImageHistogram imageHistogram)
        {
            if (_composer != null)
            {
                if (HistogramChanged == null)
                {
                    _composer.InitialHistogram = imageHistogram;
                    return;
                }
                HistogramChanged?.Invoke(imageHistogram);
                _composer.InitialHistogram = null;
            }
        }

        private void OnDepthMaskChanged(ICommonImageInfo image)
        {
            DepthMaskChanged?.Invoke(image);
        }

        /// <summary>
        /// Saving runs on a thread-pool task, so the composer callback returns at once.
        /// StateChanged is raised only after the state manager finishes, and on that task's thread.
        /// </summary>
        private void OnStateChanged(CreatedImageState state)
        {
            Task.Run(async () =>
            {
                // Passes the final crop read live from the composer and the result of HasChanges
                // at the moment of saving.
                await _stateManager.SetImageStateAsync(state, GetFinalCropDescription(), _imageModel, _dumpCounter, CatalogPathsProvider, HasChanges());
                StateChanged?.Invoke(state);
            });
        }

        /// <summary>
        /// Composer restore status is reported as image-rendering progress.
        /// </summary>
        private void OnStateRestored(ProcessingStatusEnum status)
        {
            _processingStatusReporter.NotifyStatusChanged(ProcessingType.ImageRendering, status);
        }

        private void OnPresetCreated(PresetInfo info)
        {
            PresetCreated?.Invoke(info);
        }

        /// <summary>
        /// The preset UUID is read from the composer at each status change and sent with the
        /// status.
        /// </summary>
        private void OnPresetApplyingStatusChanged(ProcessingStatusEnum status)
        {
            _processingStatusReporter.NotifyStatusChanged(ProcessingType.SettingPreset, status);
            var uuid = _composer.GetPresetInfo().Uuid;
            PresetApplyingStatusChanged?.Invoke(status, uuid);
        }

        private void OnSetContextStatusChanged(ProcessingStatusEnum status)
        {
            _processingStatusReporter?.NotifyStatusChanged(ProcessingType.UpdatingRegion, status);
        }

        /// <summary>
        /// Closes the performance-log mark for a brush mask stroke.
        /// </summary>
        private void OnStrokeFinished()
        {
            _logger?.WriteLogEnd("MPPerformanceToolsModeBrushMaskStrokeMark");
        }

        private void OnBrushRendered()
        {
            _logger?.WriteLogEnd("MPPerformanceToolsModeBrushRenderStrokeMark");
        }

        /// <summary>
        /// Detaches the render-manager and composer callbacks and the colour-profile subscription.
        /// It leaves StateChanged attached, keeps the layer list, and does not dispose the
        /// composer.
        /// </summary>
        public void CleanComposer()
        {
            if (_renderManager != null)
            {
                _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
            }
            _composer.ImageDataChanged -= OnImageDataChanged;
            _composer.LowImageDataChanged -= OnLowImageDataChanged;
            _composer.HistogramChanged -= OnHistogramChanged;
            _composer.DepthMaskChanged -= OnDepthMaskChanged;
            _composer.ExportRequested -= OnExportRequested;
            _composer.ExportLogReceived -= OnExportLogReceived;
            _composer.ExportStatusRequested -= OnExportStatusRequested;
            _composer.CropEnterRequested -= OnCropEntered;
            _composer.CropFinishRequested -= OnCropFinished;
            _composer.ColorPickerImageDataChanged -= OnColorPickerImageDataChanged;
            _composer.LayerDetectionChanged -= OnLayerDetectionChanged;
            _composer.ImageClassificationChanged -= OnImageClassificationChanged;
            _composer.AutoHorizonAngleChanged -= OnAutoHorizonAngleChanged;
            _composer.AutoCropRectChanged -= OnAutoCropRectChanged;
            _composer.AiMaskingObtained -= OnAiMaskingObtained;
            _composer.HasAiObjectObtained -= OnHasAiObjectObtained;
            _composer.BackgroundRemoved -= OnBackgroundRemoved;
            _composer.BackgroundRemovalObtained -= OnBackgroundRemovalObtained;
            _composer.MaskBackgroundRemoved -= OnMaskBackgroundRemoved;
            _composer.StateRestored -= OnStateRestored;
            _composer.PresetCreated -= OnPresetCreated;
            _composer.PresetApplyingStatusChanged -= OnPresetApplyingStatusChanged;
            _composer.SetContextStatusChanged -= OnSetContextStatusChanged;
            _composer.StrokeFinished -= OnStrokeFinished;
            _composer.BrushRendered -= OnBrushRendered;
            _composer.DrawingFinished -= OnDrawingFinished;
            _composer.LuminosityMaskingInitialized -= OnLuminosityMaskingInitialized;
            _composer.ColorSelectionMaskingInitialized -= OnColorSelectionMaskingInitialized;
            _composer.SAMPreviewsDetected -= OnSmartObjectMaskInitialized;
            _composer.MergeLayerFinishRequested -= OnMergeLayerFinished;

            // The token exists only when PrepareForRendering ran, which needs a render manager.
            if (_colorProfileChangedToken != null)
            {
                _eventAggregator.GetEvent<MonitorColorProfileChanged>().Unsubscribe(_colorProfileChangedToken);
            }
        }

        /// <summary>
        /// Clears the local state and disposes the composer. It does not call CleanComposer, so
        /// callers that need the other callbacks detached call that first.
        /// </summary>
        public void Dispose()
        {
            _composer.StateChanged -= OnStateChanged;
            _layers.Clear();
            CurrentLayer = null;
            OriginalImage = null;
            _storedStateId = null;
            _composer?.Dispose();
        }

        /// <summary>
        /// Does nothing when the layer is already current. Otherwise it raises CurrentLayerChanged
        /// with the previous layer, then finishes the current edit on the new one.
        /// </summary>
        public void SetCurrentLayer(ILayerModel layer)
        {
            if (layer != CurrentLayer)
            {
                var prevLayer = CurrentLayer;
                CurrentLayer = layer;
                CurrentLayerChanged?.Invoke(new() { PreviousLayer = prevLayer, CurrentLayer = layer });
                FinishCurrentEdit(layer.Id);
            }
        }

        private void OnLayerDetectionChanged(ILayerDetection newDetection)
        {
            LayerDetection = newDetection;
            DetectionChanged?.Invoke();
        }

        private void OnImageClassificationChanged(ImageClassificationResults newDetectionResults)
        {
            if (!_imageClassificationResults.Equals(newDetectionResults))
            {
                _imageClassificationResults = newDetectionResults;
                ImageClassificationChanged?.Invoke();
            }
        }

        private void OnAutoHorizonAngleChanged(float angle)
        {
            AutoHorizonAngleChanged?.Invoke(angle);
        }

        private void OnAutoCropRectChanged(IntRect cropRect)
        {
            AutoCropRectChanged?.Invoke(cropRect);
        }

        private void OnAiMaskingObtained(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            AiMaskingObtained?.Invoke(maskingObjects);
        }

        private void OnBackgroundRemovalObtained(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            BackgroundRemovalObtained?.Invoke(maskingObjects);
        }

        private void OnHasAiObjectObtained(bool hasAiObject)
        {
            HasAiObjectObtained?.Invoke(hasAiObject);
        }

        /// <summary>
        /// Any change to the render manager's view state pushes a new visible-area context to the
        /// composer.
        /// </summary>
        private void OnImageStateInfoChanged(Common.Core.Models.Image.ImageStateInfo imageStateInfo)
        {
            RaiseUpdateComposer();
        }

        private void OnBackgroundRemoved()
        {
            BackgroundRemoved?.Invoke();
        }

        private void OnMaskBackgroundRemoved()
        {
            MaskBackgroundRemoved?.Invoke();
        }

        private void OnLuminosityMaskingInitialized(bool status)
        {
            LuminosityMaskInitialized?.Invoke(status);
        }

        private void OnColorSelectionMaskingInitialized(bool status)
        {
            ColorSelctionMaskInitialized?.Invoke(status);
        }

        private void OnSmartObjectMaskInitialized(bool status)
        {
            SmartObjectMaskInitialized?.Invoke(status);
        }

        /// <summary>
        /// True only when the render rectangle equals the currently visible image rectangle; false
        /// without image state.
        /// </summary>
        public bool IsRenderVisibleRect(IntRect renderRect) => _imageState?.GetVisibleImageRect() == renderRect;

        /// <summary>
        /// Ignores null and an edit that is already current, so re-selecting the same edit causes
        /// no dump or event.
        /// </summary>
        public void SetCurrentEdit(IEditModel currentEdit)
        {
            if (currentEdit != null && CurrentLayer?.GetCurrentEdit()?.Id != currentEdit.Id)
            {
                CurrentLayer?.SetCurrentEdit(currentEdit);
                DumpState();
                CurrentEditChanged?.Invoke();
            }
        }

        /// <summary>
        /// The ROI is the visible image rectangle, and Size is that rectangle's size at the current
        /// zoom. Both come from image state.
        /// </summary>
        private ImageContext GetMoveContext()
        {
            var visibleImageRect = _imageState.GetVisibleImageRect();
            var zoomedImageSize = _imageState.GetZoomImageSize(visibleImageRect.Size);
            var roi = new IntRect(visibleImageRect.X, visibleImageRect.Y, visibleImageRect.Width, visibleImageRect.Height);
            var size = new IntSize(zoomedImageSize.Width, zoomedImageSize.Height);
            return new ImageContext(size, roi);
        }

        /// <summary>
        /// Returns the counter's ID for this dump, or 0 while dumps are suppressed. In that case
        /// the composer is not asked to dump either.
        /// </summary>
        public int DumpState(bool isNeedSave = false)
        {
            var id = 0;
            if (!_ignoreDumpState)
            {
                id = _dumpCounter.AddDumpState(isNeedSave);
                MiplDumpState();
            }
            return id;
        }

        /// <summary>
        /// Turns dumps back on and dumps at once, so one dump covers any changes made while they
        /// were off.
        /// </summary>
        public void StartDumpStates()
        {
            _ignoreDumpState = false;
            DumpState();
        }

        public void StopDumpStates()
        {
            _ignoreDumpState = true;
        }

        private void MiplDumpState()
        {
            _composer.DumpState();
        }

        public void CancelRender()
        {
            _composer.CancelRender();
        }

        public void CancelBackgroundRemove()
        {
            _composer.CancelBackgroundRemove();
        }

        public void CancelTiledRender(string layerId)
        {
            _composer.CancelTiledRender(layerId);
        }

        /// <summary>
        /// Waits on the dump counter on a thread-pool thread, so callers can await it without
        /// blocking.
        /// </summary>
        public Task WaitUpdateStateAsync()
        {
            return Task.Run(() => _dumpCounter.WaitLastDumpState());
        }

        /// <summary>
        /// After the last dump finishes, if the model's current state is no longer the baseline,
        /// the baseline is passed to SaveImageState and the baseline then moves to the current
        /// state.
        /// </summary>
        public async Task SaveLastStateAsync()
        {
            await Task.Run(() => _dumpCounter.WaitLastDumpState()).FreeContext();
            if (_primarilyState != _imageModel.CurrentState)
            {
                _imageModel.SaveImageState(_primarilyState);
                _primarilyState = _imageModel.CurrentState;
            }
        }

        public void UpdatSavedImageState()
        {
            _primarilyState = _imageModel.CurrentState;
        }

        /// <summary>
        /// Reports rendering started before it checks the context. A context that fails
        /// IsValidImageContext is then not sent, so the started status is reported without a
        /// SetContext call.
        /// </summary>
        public void RaiseUpdateComposer()
        {
            if (!_isShutDown)
            {
                OnStateRestored(ProcessingStatusEnum.ProcessingStarted);
                var context = GetMoveContext();
                if (IsValidImageContext(context))
                {
                    _composer.SetContext(context);
                }
            }
        }

        public void BeginDrawingForLayer(string layerId)
        {
            _isDrawingActive = true;
            _composer.BeginDrawingForLayer(layerId);
        }

        public void BeginDrawingForEdit(string editId, string layerId)
        {
            _isDrawingActive = true;
            _composer.BeginDrawingForEdit(editId, layerId);
        }

        public void BeginDrawingForEffectMask(string editId, string layerId, int effectMaskID = 0)
        {
            _isDrawingActive = true;
            _composer.BeginDrawingForEffectMask(editId, layerId, effectMaskID);
        }

        /// <summary>
        /// The flag is cleared before the composer call, so a throw does not leave drawing marked
        /// active. Exceptions are logged, not rethrown.
        /// </summary>
        public void FinishDrawing()
        {
            try
            {
                if (_isDrawingActive && !_isShutDown)
                {
                    _isDrawingActive = false;
                    _composer.FinishDrawing();
                }
            }
            catch (Exception e)
            {
                Log.Error("Error while finishing drawing", e);
            }
        }

        /// <summary>
        /// Dumps after forwarding, so the finished drawing is captured in saved state.
        /// </summary>
        private void OnDrawingFinished()
        {
            DrawingFinished?.Invoke();
            DumpState();
        }

        public void StartStroke()
        {
            _isStrokeStarted = true;
            _composer.StartStroke();
        }

        public void Stroke(Offset point, RoundBrushSettings brushSetting)
        {
            _composer.Stroke(point, brushSetting);
        }

        /// <summary>
        /// Only reaches the composer if StartStroke ran since the last finish.
        /// </summary>
        public void FinishStroke()
        {
            if (_isStrokeStarted)
            {
                _isStrokeStarted = false;
                _composer.FinishStroke();
            }
        }

        public void SetBrushMode(BrushModesEnum mode)
        {
            _composer.SetBrushMode(mode);
        }

        public string ClearMask()
        {
            return _composer.ClearMask();
        }

        public string FillMask()
        {
            return _composer.FillMask();
        }

        public string InvertMask()
        {
            return _composer.InvertMask();
        }

        /// <summary>
        /// Ignored unless a drawing session is active.
        /// </summary>
        public void SetShowMask(bool isShowMask)
        {
            if (IsDrawingActive)
            {
                _composer.SetShowMask(isShowMask);
            }
        }

        public void SetMaskFeatherExpandDensity(float feather, float expand, float density)
        {
            _composer.SetMaskFeatherExpandDensity(feather, expand, density);
        }

        public MaskSettings GetMaskSettingForLayer(string layerId)
        {
            return _composer.GetMaskSettingForLayer(layerId);
        }

        public MaskSettings GetMaskSettingForEdit(string layerId, string editId)
        {
            return _composer.GetMaskSettingForEdit(layerId, editId);
        }

        public void CopyMask()
        {
            _composer.CopyMask();
        }

        public void PasteMask()
        {
            _composer.PasteMask();
        }

        public void AppendRadialGradient(Offset point, float rotation, float innerRadius, float outerRadius, float aspectRatio, bool invert, bool applyToPreview)
        {
            _composer.AppendRadialGradient(point, rotation, innerRadius, outerRadius, aspectRatio, invert, applyToPreview);
        }

        public void AppendGradient(float blend, Offset point, float rotation, bool applyToPreview, bool subtract)
        {
            _composer.AppendGradient(blend, point, rotation, applyToPreview, subtract);
        }

        public void AppendLuminosity(LuminositySettings settings, bool applyToPreview)
        {
            _composer.AppendLuminosity(settings, applyToPreview);
        }

        public void ResetLuminosity()
        {
            _composer.ResetLuminosityMask();
        }

        public void InitLuminosityMasking()
        {
            _composer.InitLuminosityMasking();
        }

        /// <summary>
        /// Sets the guard flag so FinishCloneAndStampMode knows to end this mode.
        /// </summary>
        public void BeginCloneAndStampModeOnLayer(string layerId)
        {
            _isCloneAndStampActive = true;
            _composer.BeginCloneAndStampModeOnLayer(layerId);
        }

        public void SetClonePoint(Offset clonePoint)
        {
            _composer.SetClonePoint(clonePoint);
        }

        public void SetStampPoint(Offset stampPoint)
        {
            _composer.SetStampPoint(stampPoint);
        }

        public void Preview(Offset point, RoundBrushSettings brushSettings)
        {
            _composer.Preview(point, brushSettings);
        }

        public void CancelPreview()
        {
            _composer.CancelPreview();
        }

        /// <summary>
        /// Same guard-and-clear pattern as FinishDrawing, but any exception from the composer is
        /// discarded here rather than logged.
        /// </summary>
        public void FinishCloneAndStampMode()
        {
            try
            {
                if (_isCloneAndStampActive && !_isShutDown)
                {
                    _isCloneAndStampActive = false;
                    _composer.FinishCloneAndStampMode();
                }
            }
            catch
            {
            }
        }

        public void StartDetectSAMPreview()
        {
            _composer.StartDetectSAMPreview();
        }

        public void FinishSAMPreviewMode()
        {
            _composer.FinishSAMPreviewMode();
        }

        public void ToggleObjectAtPoint(Offset point)
        {
            _composer.ToggleObjectAtPoint(point);
        }

        public void PreviewObjectAtPoint(Offset point)
        {
            _composer.PreviewObjectAtPoint(point);
        }

        public void CancelMaskingPreview()
        {
            _composer.CancelMaskingPreview();
        }

        public void ObtainAiMasking()
        {
            _composer.ObtainAiMaskingObjects();
        }

        public void HasAiObject(AIMaskingObject maskingObject)
        {
            _composer.HasAiObject(maskingObject);
        }

        public void AddObjectMask(AIMaskingObject maskingObject)
        {
            _composer.AddObjectMask(maskingObject);
        }

        public void TakeAwayObjectMask(AIMaskingObject maskingObject)
        {
            _composer.TakeAwayObjectMask(maskingObject);
        }

        public void RemoveBackgroundForObject(AIMaskingObject maskingObject)
        {
            _composer.RemoveBackgroundForObject(maskingObject);
        }

        public void SetRefinementMode(RefinementMode mode)
        {
            _composer.SetRefinementMode(mode);
        }

        public void SetTransparentBackground(bool isTransparent)
        {
            _composer.SetTransparentBackground(isTransparent);
        }

        public void StartBackgroundRemovalPreview()
        {
            _composer.StartBackgroundRemovalPreview();
        }

        public void RemoveBackgroundForMask()
        {
            _composer.RemoveBackgroundForMask();
        }

        /// <summary>
        /// Saves the snapshot that ResetPreset later restores.
        /// </summary>
        public void CacheCurrentState()
        {
            _storedStateId = _composer.StoreState();
        }

        /// <summary>
        /// Rebuilds the models and selects the first one without calling FinishCurrentEdit. It
        /// raises CurrentLayerChanged with IsNeedToolManipulation false even when the layer is
        /// logically the same, because the model object is new.
        /// </summary>
        private void UpdateLayers()
        {
            var prevLayer = CurrentLayer;
            _layers = CreateLayers();
            CurrentLayer = _layers.FirstOrDefault();
            if (CurrentLayerChanged != null)
            {
                var arg = new CurrentLayerChangedEventArgs { PreviousLayer = prevLayer, CurrentLayer = CurrentLayer, IsNeedToolManipulation = false };
                CurrentLayerChanged?.Invoke(arg);
            }
        }

        public void BeginCompareBlindMode()
        {
            _composer.BeginCompareBlindMode();
        }

        public void FinishCompareBlindMode()
        {
            _composer.FinishCompareBlindMode();
        }

        /// <summary>
        /// Both overloads only forward to the composer; this one leaves sharpening out.
        /// </summary>
        public void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource = null)
        {
            _composer.GenerateDataForExport(size, saveTransparency, collectPerformanceLog, tokenSource);
        }

        public void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource, SharpenTypes sharpenType)
        {
            _composer.GenerateDataForExport(size, saveTransparency, collectPerformanceLog, tokenSource, sharpenType);
        }

        /// <summary>
        /// Subscriptions go straight onto the composer's event, so CleanComposer and Dispose do not
        /// remove them.
        /// </summary>
        public event Action WatermarkApplied
        {
            add => _composer.WatermarkApplied += value;
            remove => _composer.WatermarkApplied -= value;
        }

        public void AddImageWatermark(string imagePath, WatermarkSettings settings)
        {
            _composer.AddImageWatermark(imagePath, settings);
        }

        public void AddTextWatermark(string text, WatermarkFontSettings fontSettings, WatermarkSettings settings)
        {
            _composer.AddTextWatermark(text, fontSettings, settings);
        }

        public void SetWatermarkSettings(WatermarkSettings settings)
        {
            _composer.SetWatermarkSettings(settings);
        }

        public Dictionary<string, List<IParameter>> GetToolParameters(string layerId, ToolDescription toolDescription)
        {
            return _composer.GetToolParameters(layerId, toolDescription);
        }

        public TemperatureTint GetWhiteBalanceForPickedPoint(string layerId, IntPoint point)
        {
            return _composer.GetWhiteBalanceForPickedPoint(layerId, point);
        }

        public LuminositySettings CalculateLuminosityBrackets(string layerId, IntPoint point)
        {
            return _composer.CalculateLuminosityBrackets(layerId, point);
        }

        public void GenerateDataForPartialImage(string layerId, IntSize size, IntPoint imageCenter)
        {
            _composer.GenerateDataForPartialImage(layerId, size, imageCenter);
        }

        /// <summary>
        /// Asks for an uncropped render sized to fit the screen, then caches the composer's crop
        /// description for GetCurrentCropDescription.
        /// </summary>
        public void GenerateDataWithoutCrop()
        {
            var originalImageSize = GetImageSize();
            var scaledImageSize = _imageState.GetFitToScreenImageSize(originalImageSize);
            _composer.GenerateDataWithoutCrop(scaledImageSize);
            _cropDescription = _composer.GetCropDescription();
        }

        /// <summary>
        /// Applies the crop, dumps, pushes a fresh view context and drops any preset preview
        /// composer, since previews made before the crop no longer match.
        /// </summary>
        public void SetCropDescription(ICropAdjustment cropAdjustment)
        {
            _composer.SetCropDescription(cropAdjustment);
            DumpState();
            RaiseUpdateComposer();
            CleanPresetPreviewComposer();
            CropChanged?.Invoke();
        }

        /// <summary>
        /// Cached value from GenerateDataWithoutCrop; GetFinalCropDescription asks the composer
        /// each time.
        /// </summary>
        public ICropAdjustment GetCurrentCropDescription() => _cropDescription;

        public ICropAdjustment GetFinalCropDescription() => _composer.GetCropDescription();

        /// <summary>
        /// Layer detection is cleared on every call, even when the edit is not finished because the
        /// ID is empty or the composer is shut down.
        /// </summary>
        public void FinishCurrentEdit(string layerId)
        {
            LayerDetection = null;
            if (!string.IsNullOrEmpty(layerId) && !_isShutDown)
            {
                _composer.FinishCurrentEdit(layerId);
            }
        }

        /// <summary>
        /// Only the first ShutDown or ForceShutDown reaches the composer; later calls of either do
        /// nothing.
        /// </summary>
        public void ShutDown()
        {
            if (!_isShutDown)
            {
                _isShutDown = true;
                _composer.ShutDown();
            }
        }

        public void ForceShutDown()
        {
            if (!_isShutDown)
            {
                _isShutDown = true;
                _composer.ForceShutDown();
            }
        }

        /// <summary>
        /// Tool pre-processing and cancelling are skipped after shutdown.
        /// </summary>
        public void PreProcessTool(ToolDescription toolDescription, string layerId, string editId)
        {
            if (!_isShutDown)
            {
                _composer.PreProcessTool(toolDescription, layerId, editId);
            }
        }

        public void CancelProcessTool(ToolDescription toolDescription, string layerId, string editId)
        {
            if (!_isShutDown)
            {
                _composer.CancelProcessTool(toolDescription, layerId, editId);
            }
        }

        public void GetImageDetection(string layerId)
        {
            _composer.GetImageDetection(layerId);
        }

        /// <summary>
        /// Keeps the uncropped image for ImageInfoWithoutCrop before telling subscribers crop mode
        /// started.
        /// </summary>
        private void OnCropEntered(ICommonImageInfo imageInfo)
        {
            _imageInfoWithoutCrop = imageInfo;
            CropEntered?.Invoke(imageInfo);
        }

        private void OnCropFinished()
        {
            CropResultReceived?.Invoke();
        }

        public void GetAutoHorizonAngle(string layerId)
        {
            _composer.GetAutoHorizonAngle(layerId);
        }

        public void GetAutoCropRect(string layerId, float aspectX, float aspectY, IntSize originalSize)
        {
            _composer.GetAutoCropRect(layerId, aspectX, aspectY, originalSize);
        }

        /// <summary>
        /// Uses a null check on the composer, unlike EnableHighResolution.
        /// </summary>
        public void DisableHighResolution()
        {
            _composer?.DisableHighResolution();
        }

        public void EnableHighResolution()
        {
            _composer.EnableHighResolution();
        }

        public void SetShowHotPixels(bool isShow)
        {
            _composer.SetShowHotPixels(isShow);
        }

        public void SetShowColdPixels(bool isShow)
        {
            _composer.SetShowColdPixels(isShow);
        }

        /// <summary>
        /// Dumps only when the composer reports that the locked-tool set changed something.
        /// </summary>
        public void SetLockedPaidTools(IEnumerable<string> lockedTools)
        {
            if (_composer.SetLockedPaidTools(lockedTools))
                DumpState();
        }

        /// <summary>
        /// Forwarding pair for the composer's setup phase; nothing is tracked here.
        /// </summary>
        public void StartSetup()
        { _composer.StartSetup(); }

        public void FinishSetup()
        { _composer.FinishSetup(); }

        public void RestoreMask(string maskId)
        {
            _composer.RestoreMask(maskId);
        }

        /// <summary>
        /// The store/restore pairs below forward composer IDs for masks, erase and clone-and-stamp
        /// data without keeping them.
        /// </summary>
        public string StoreMask()
        {
            return _composer.StoreMask();
        }

        public string StoreErase()
        {
            return _composer.StoreErase();
        }

        public void RestoreErase(string eraseId)
        {
            _composer.RestoreErase(eraseId);
        }

        public string StoreCloneAndStamp()
        {
            return _composer.StoreCloneAndStamp();
        }

        public void RestoreCloneAndStamp(string cloneId)
        {
            _composer.RestoreCloneAndStamp(cloneId);
        }

        public IComposer GetComposer()
        {
            return _composer;
        }

        /// <summary>
        /// The property is cleared first so no caller picks up a generator being disposed. Disposal
        /// runs on a thread-pool task that is not awaited.
        /// </summary>
        private void CleanPresetPreviewComposer()
        {
            if (PresetPreviewGenerator is { } previewGenerator)
            {
                PresetPreviewGenerator = null;
                Task.Run(previewGenerator.DisposeComposerAsync).DontAwait();
            }
        }

        /// <summary>
        /// Skips everything when no snapshot ID was stored. Otherwise it selects the edit, restores
        /// the snapshot on the current layer, reports the update and dumps.
        /// </summary>
        private async Task RestoreEditAsync(string layerId, string editId, string editStateId, bool isEditCreated)
        {
            if (!string.IsNullOrEmpty(editStateId))
            {
                _historyNavigator.SelectEdit(layerId, editId, isEditCreated);
                await CurrentLayer?.RestoreCurrentEditAsync(editStateId);
                _historyNavigator.EditUpdated(editId);
                DumpState();
            }
        }

        public void InitColorSelection()
        {
            _composer.InitColorSelection();
        }

        public void SetColorSelectionColor(PixelRGBFloat color, bool applyToPreview)
        {
            _composer.SetColorSelectionColor(color, applyToPreview);
        }

        public void SetColorSelectionRange(float range, bool applyToPreview)
        {
            _composer.SetColorSelectionRange(range, applyToPreview);
        }

        public SelectedPixel GetColorForPickedPoint(string layerId, IntPoint point)
        {
            return _composer.GetColorForPickedPoint(layerId, point);
        }

        public void ResetColorSelection()
        {
            _composer.ResetColorSelection();
        }

        /// <summary>
        /// Ignored for an empty layer ID. The matching finish is also ignored after shutdown.
        /// </summary>
        public void BeginEditLayerProperties(string layerId)
        {
            if (!layerId.IsNullOrEmpty())
            {
                _composer.BeginEditLayerProperties(layerId);
            }
        }

        public void FinishEditLayerProperties(string layerId)
        {
            if (!layerId.IsNullOrEmpty() && !_isShutDown)
            {
                _composer.FinishEditLayerProperties(layerId);
            }
        }

        public void UpdatePostCropVignette(string layerId)
        {
            if (!layerId.IsNullOrEmpty())
            {
                _composer.UpdatePostCropVignette(layerId);
            }
        }

        /// <summary>
        /// Re-initialising only detaches callbacks here; it does not re-attach them.
        /// </summary>
        public void ReinitRender()
        {
            CleanComposer();
        }

        /// <summary>
        /// Requires a positive size and ROI and a ROI origin at or beyond zero. For example, a
        /// visible rectangle of (0, 0, 0, 0) before layout fails, so no context is set.
        /// </summary>
        private bool IsValidImageContext(ImageContext imageContext)
        {
            var size = imageContext.Size;
            var roi = imageContext.ROI;
            return size.Width > 0 && size.Height > 0 && roi.Width > 0 && roi.Height > 0 && roi.X >= 0 && roi.Y >= 0;
        }
    }
}
