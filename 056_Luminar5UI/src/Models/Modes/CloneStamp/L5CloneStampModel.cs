/*
 * Drives the clone-and-stamp brush on the current layer of the image composer. Navigating in
 * subscribes to render and zoom events and sets the toolbar's compare and zoom state. InitClone
 * then creates the CLONE edit and enters clone mode once, guarded by _isInited, and starts a local
 * history. Clone and stamp points, strokes and previews go to the composer, and each finished
 * stroke is stored as a local undo step that carries the points. Complete, Reset and RemoveEdit
 * fold the visit into the image history. The history manager's callbacks leave clone mode before
 * an image history step and re-enter it afterwards when the layer, edit and module still match.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Common.Brush.Models;
using Common.Core;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.Brush;
using Common.Core.Models.Instruments;
using Common.Core.Models.Zoom.Points;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Filters.Edits;
using Luminar5.UI.Models.Modes.Base;
using MiplWrapper;
using Prism.Events;
using Unity;
using Common.Core.Models.Image;

namespace Luminar5.UI.Models.Modes.CloneStamp
{
    public class L5CloneStampModel : BaseStrokesModel
    {
        /// <summary>
        /// Size passed to StartLocalHistory when clone mode begins on a layer.
        /// </summary>
        private const int SizeLocalHistory = 5;

        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IHintExecutor _hintExecutor;
        private readonly IImageComposerStorage _composer;
        private readonly INavigationManager _navigationManager;
        private readonly CloneHistoryManager _cloneHistoryManager;
        /// <summary>
        /// True from InitBrush until CleanBrush. Clone and stamp points reach the composer only
        /// while it is set, and it keeps InitBrush from entering clone mode a second time.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// True between StartStroke and StopStroke, so CancelPreview leaves the preview in place
        /// during a stroke.
        /// </summary>
        private bool _isBrushing;

        /// <summary>
        /// Last grid size forwarded by OnImageStateInfoChanged, used to drop repeats.
        /// </summary>
        private Size _imagesGridSize;
        /// <summary>
        /// Layer and edit ids captured just before an image history step and compared after it to
        /// decide whether to resume clone mode.
        /// </summary>
        private string _lastEditId;
        private string _lastLayerId;
        /// <summary>
        /// Edit state id stored by InitBrush and attached to every undo step recorded during the
        /// visit.
        /// </summary>
        private string _currentEditStateId;
        private Offset _currentClonePoint;
        private Offset _currentStampPoint;

        public event Action ImageDataChanged;
        public event Action StartClone;
        public event Action<Size> ImagesGridSizeChanged;
        public event Action EditUpdated;
        public event Action EditReseted;

        /// <summary>
        /// Null whenever no edits manager is set, that is, before StartExpand and after leaving the
        /// tool.
        /// </summary>
        public override string EditId => CurrentEditsManager?.GetEditId();

        /// <summary>
        /// Both are built from the last offsets set or restored from local history; after
        /// ResetCloneStampPoints they come from default(Offset).
        /// </summary>
        public ImagePoint ClonePoint => new ImagePoint(_currentClonePoint.X, _currentClonePoint.Y);
        public ImagePoint StampPoint => new ImagePoint(_currentStampPoint.X, _currentStampPoint.Y);

        [InjectionConstructor]
        public L5CloneStampModel(IRenderManager renderManager,
            INavigationManager navigationManager,
            IHintExecutor hintExecutor,
            IImageComposerStorage imageComposerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            CloneHistoryManager cloneHistoryManager,
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider)
            : base(FilterType.CloneStamp, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
        {
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            // Toolbar events go through the aggregator from EventContainer.EventInstance; the
            // eventAggregator parameter only reaches the base.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _hintExecutor = hintExecutor;
            _composer = imageComposerStorage;
            _navigationManager = navigationManager;
            _cloneHistoryManager = cloneHistoryManager;
            // These history subscriptions are made once for the model's lifetime, unlike the
            // render and zoom handlers, which navigation adds and removes.
            _cloneHistoryManager.ImageHistoryStepChanging += OnImageHistoryStepChanging;
            _cloneHistoryManager.ImageHistoryStepChanged += OnImageHistoryStepChanged;
            _cloneHistoryManager.LocalHistoryStepChanged += OnLocalHistoryStateChanged;
        }

        public override async Task OnNavigateToAsync()
        {
            await base.OnNavigateToAsync();

            _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            _composer.ImageZoomDataChanged += OnImageZoomDataChanged;

            // Zoom and quick compare stay on while split compare is turned off; leaving the tool
            // turns split compare back on.
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(false);
            _eventAggregator.GetEvent<QuickCompareEnabled>().Publish(true);

            _isBrushing = false;

            // The pattern matches only when every link in the chain is non-null, so listeners get
            // the current grid size at once without waiting for a change.
            var imagesGridSize = _renderManager.ImageStorage?.ImageState?.ImageStateInfo?.ImagesGridSize;
            if (imagesGridSize is { } d)
            {
                OnImagesGridSizeChanged(d);
            }
        }

        public override async Task OnNavigateFromAsync()
        {
            // Local history is closed before the base clears the edits manager and before the
            // handlers are removed.
            _cloneHistoryManager.FinishLocalHistory();
            await base.OnNavigateFromAsync().FreeContext();
            _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
            _composer.ImageZoomDataChanged -= OnImageZoomDataChanged;
            // Clears _isInited so that the next InitClone begins clone mode again.
            CleanBrush();
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(true);
        }

        /// <summary>
        /// Forwards every size as it is raised, without checking or updating _imagesGridSize.
        /// </summary>
        private void OnImagesGridSizeChanged(Size size)
        {
            ImagesGridSizeChanged?.Invoke(size);
        }

        public void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            // Equal sizes are dropped: two state updates that both carry an 800×600 grid raise
            // ImagesGridSizeChanged once.
            if (imageStateInfo.ImagesGridSize == _imagesGridSize)
            {
                return;
            }
            _imagesGridSize = imageStateInfo.ImagesGridSize;
            ImagesGridSizeChanged?.Invoke(_imagesGridSize);
        }

        public Dictionary<string, List<IParameter>> GetModeCurrentEdit(IEditsManager editsManager)
        {
            return editsManager.GetModeCurrentEdit(GetToolDescription());
        }

        /// <summary>
        /// Converts the preset through the render manager, then goes through the override below, so
        /// a null result still gets defaults.
        /// </summary>
        internal void SetBrushSettings(BrushPresetModel brushSetting)
        {
            SetBrushSettings(brushSetting.ToMiplType(_renderManager));
        }

        public override void SetBrushSettings(BrushSettingWrapper brushSetting)
        {
            // PreviewStamp and Stroke read Radius, Opacity and Softness directly, so a null
            // setting is replaced with these values rather than stored.
            if (brushSetting == null)
            {
                brushSetting = new BrushSettingWrapper
                {
                    Opacity = 1.0f,
                    Radius = 0.03f,
                    Softness = 0.0f
                };
            }

            base.SetBrushSettings(brushSetting);
        }

        private void InitBrush()
        {
            var currentLayer = _composer.CurrentImageComposer?.CurrentLayer;
            // Does nothing without a current layer or when clone mode has already begun, so a
            // second InitClone in the same visit is a no-op.
            if (currentLayer != null && !_isInited)
            {
                _isInited = true;
                _currentEditStateId = _composer.CurrentImageComposer?.CurrentLayer?.StoreCurrentEdit();
                _composer.CurrentImageComposer?.BeginCloneAndStampModeOnLayer(currentLayer.Id);
                _cloneHistoryManager.StartLocalHistory(SizeLocalHistory);
            }
        }

        public void InitClone(IEditsManager editsManager)
        {
            // The edit is created before clone mode starts, since InitBrush stores the layer's
            // current edit.
            editsManager.CreateEditIfNeed(GetToolDescription());
            InitBrush();
        }

        public void SetBrushMode(BrushModesEnum brushMode)
        {
            _composer.CurrentImageComposer?.SetBrushMode(brushMode);
        }

        /// <summary>
        /// Yields default(Point), which is (0,0), when there is no image storage or the point
        /// equals default(ImagePoint).
        /// </summary>
        public Point ImagePointToPixelPoint(ImagePoint point)
        {
            if (!CanConvertPoint(point))
            {
                return default(Point);
            }

            var value = _renderManager.ImageStorage.ImageState.GetPixelPointFromImagePoint(point);

            return new Point(value.X, value.Y);
        }

        public bool IsPointInImageRect(Point point)
        {
            var isPointInImageRect = false;
            var imageStateInfo = _renderManager?.ImageStorage?.ImageState?.ImageStateInfo;
            if (imageStateInfo != null)
            {
                var imagesGridSize = imageStateInfo.ImagesGridSize;
                // Bounds are strict, so edges count as outside. With a 1000×800 grid, (0, 10) and
                // (1000, 10) give false while (999.5, 10) gives true. Without image state info the
                // result is false.
                isPointInImageRect = point.X > 0 && point.X < imagesGridSize.Width &&
                                     point.Y > 0 && point.Y < imagesGridSize.Height;
            }
            return isPointInImageRect;
        }

        public void SetClonePoint(ImagePoint point)
        {
            // StartClone fires and local history begins even before InitBrush; the point itself is
            // kept only once clone mode has begun.
            RaiseStartClone();
            _cloneHistoryManager.BeginLocalHistoryWithoutSteps();

            if (_isInited)
            {
                var clonePoint = new Offset(point.X, point.Y);
                _currentClonePoint = clonePoint;
                _composer.CurrentImageComposer?.SetClonePoint(clonePoint);
            }
        }

        public void SetStampPoint(ImagePoint point)
        {
            if (_isInited)
            {
                var stampPoint = new Offset(point.X, point.Y);
                _currentStampPoint = stampPoint;
                _composer.CurrentImageComposer?.SetStampPoint(stampPoint);

                // Only the first stamp point set while the history is empty records a step, so the
                // starting pair of points can be undone; later steps come from StopStroke.
                if (_cloneHistoryManager.IsHistoryEmpty)
                {
                    AddOperationToUndoRedo();
                }
            }
        }

        public void ResetCloneStampPoints()
        {
            _currentStampPoint = default(Offset);
            _currentClonePoint = default(Offset);
        }

        public void StartStroke()
        {
            _composer.CurrentImageComposer?.StartStroke();
            // Set after the composer starts the stroke, so CancelPreview is skipped until
            // StopStroke.
            _isBrushing = true;
            _hintExecutor.InstrumentChanged(FilterType.CloneStamp);
        }

        public void Reset()
        {
            // The visit so far becomes one step of the image's history, as Remove edit does.
            _cloneHistoryManager.AddVisitOperation();
            // Clone mode and local history end before the points are cleared and the edit is
            // reset; the composer state is then dumped.
            _composer.CurrentImageComposer.FinishCloneAndStampMode();
            _cloneHistoryManager.FinishLocalHistory();
            ResetCloneStampPoints();

            var currentLayer = _composer.CurrentImageComposer?.CurrentLayer;
            if (currentLayer != null)
            {
                // Clearing _isInited lets a later InitClone begin clone mode again on the reset
                // edit.
                CleanBrush();
                _composer.CurrentImageComposer?.ResetCurrentEdit(currentLayer.Id);

                _composer.CurrentImageComposer?.DumpState(false);
            }

            // Listeners get EditReseted first, then ImageDataChanged.
            RaiseEditReseted();
            RaiseImageDataChanged();
        }

        public void StopStroke()
        {
            _isBrushing = false;
            _composer.CurrentImageComposer?.FinishStroke();

            RaiseImageDataChanged();
            // Each finished stroke becomes one local undo step with the current clone and stamp
            // points.
            AddOperationToUndoRedo();
        }

        public void PreviewStamp(ImagePoint point)
        {
            // Requires brush settings to have been set; Stroke uses the same radius, opacity and
            // softness.
            _composer.CurrentImageComposer?.Preview(
                new Offset(point.X, point.Y),
                new RoundBrushSettings(
                    CurrentBrushSettings.Radius, CurrentBrushSettings.Opacity, CurrentBrushSettings.Softness));
        }

        public void CancelPreview()
        {
            // During a stroke the preview is kept; it is cancelled only between strokes.
            if (!_isBrushing)
            {
                _composer.CurrentImageComposer?.CancelPreview();
            }
        }

        public void Stroke(ImagePoint point)
        {
            _composer.CurrentImageComposer?.Stroke(
                new Offset(point.X, point.Y),
                new RoundBrushSettings(
                    CurrentBrushSettings.Radius, CurrentBrushSettings.Opacity, CurrentBrushSettings.Softness));
        }

        public void CompleteCloneAndStamp()
        {
            var imageComposer = _composer.CurrentImageComposer;

            // Does nothing unless clone mode has begun and a composer exists. The state is dumped
            // before the current edit on the current layer is finished.
            if (_isInited && imageComposer != null)
            {
                // The visit becomes one step of the image's history.
                _cloneHistoryManager.AddVisitOperation();
                imageComposer.FinishCloneAndStampMode();

                imageComposer.DumpState(false);
                imageComposer.FinishCurrentEdit(imageComposer.CurrentLayer.Id);
            }
        }

        public void RemoveEdit()
        {
            // The composer's edit is removed and its state dumped before navigating back to
            // SingleImageEdit.
            _cloneHistoryManager.AddVisitOperation();
            _composer.CurrentImageComposer?.RemoveCurrentEdit();
            _composer.CurrentImageComposer?.DumpState(false);

            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.SingleImageEdit);
        }

        public override void OnEditUpdated()
        {
            base.OnEditUpdated();
            EditUpdated?.Invoke();
        }

        public void SetCurrentEdit()
        {
            // PreProcessTool here and CancelProcessTool in StartCollapse take the same CLONE
            // description; both do nothing without an edits manager.
            CurrentEditsManager?.SetCurrentEdit();
            CurrentEditsManager?.PreProcessTool(GetToolDescription());
        }

        public void StartCollapse()
        {
            CurrentEditsManager?.CancelProcessTool(GetToolDescription());
        }

        private void OnImageZoomDataChanged(RenderImageArgs renderImageArgs)
        {
            RaiseImageDataChanged();
        }

        private void RaiseImageDataChanged()
        {
            ImageDataChanged?.Invoke();
        }

        private void RaiseEditReseted()
        {
            EditReseted?.Invoke();
        }

        private void RaiseStartClone()
        {
            StartClone?.Invoke();
        }

        private void CleanBrush()
        {
            if (!_isInited)
            {
                return;
            }

            _isInited = false;
        }

        private bool CanConvertPoint(ImagePoint point)
        {
            var imageStorage = _renderManager?.ImageStorage;
            // default(ImagePoint) is treated as no point at all.
            return imageStorage != null && point != default(ImagePoint);
        }

        private ToolDescription GetToolDescription()
        {
            // The same CLONE description is built on each call and names the edit for
            // CreateEditIfNeed, GetModeCurrentEdit and the process calls.
            return new ToolDescription(new List<string> { "CLONE" }, "CLONE");
        }

        private void OnImageHistoryStepChanging()
        {
            // Clone mode ends before the image history moves, and the layer and edit ids are
            // remembered for OnImageHistoryStepChanged.
            _composer.CurrentImageComposer?.FinishCloneAndStampMode();
            _lastLayerId = _composer.CurrentImageComposer?.CurrentLayer?.Id;
            _lastEditId = _composer.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit()?.Id;
        }

        private void OnImageHistoryStepChanged()
        {
            var currentLayer = _composer.CurrentImageComposer?.CurrentLayer;
            var currentEdit = currentLayer?.GetCurrentEdit();
            var currentModule = _navigationManager.GetCurrentModule();
            // Resumes clone mode only if the step kept the same layer and edit and the user is
            // still in CloneStamp. A layer with no current edit is not resumed.
            if (currentLayer != null && currentLayer.Id == _lastLayerId && currentEdit != null &&
                currentEdit.Id == _lastEditId && currentModule == NavigationToViewEnum.CloneStamp)
            {
                _composer.CurrentImageComposer.BeginCloneAndStampModeOnLayer(currentLayer.Id);
            }
        }

        private void AddOperationToUndoRedo()
        {
            // A null or empty id means the composer stored nothing, and no step is recorded.
            var lastStampOperationId = _composer.CurrentImageComposer?.StoreCloneAndStamp();

            if (!string.IsNullOrEmpty(lastStampOperationId))
            {
                // The step carries the edit state from InitBrush and the current points, which
                // OnLocalHistoryStateChanged takes back from later step events.
                var historyInfo = new CloneHistoryInfo(lastStampOperationId, _currentEditStateId, _currentClonePoint, _currentStampPoint);
                _cloneHistoryManager.AddOperationToUndoRedo(historyInfo);
            }
        }

        private void OnLocalHistoryStateChanged(LocalHistoryStepEventArgs e)
        {
            // Only clone-and-stamp step arguments carry points; other local history events leave
            // the points unchanged.
            if (e is CloneAndStampHistoryStepEventArgs args)
            {
                _currentClonePoint = args.ClonePoint;
                _currentStampPoint = args.StampPoint;
            }
        }
    }
}
