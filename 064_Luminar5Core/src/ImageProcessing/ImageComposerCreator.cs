/*
 * Keeps one live image composer for the selected catalog image and relays its rendering,
 * histogram, layer, preset, edit and crop events to subscribers, mostly through the dispatcher. A
 * new composer is created, made current and subscribed. The composer it replaces is unsubscribed
 * and parked in a single slot, and is disposed in the background once its successor has been
 * published or another composer needs the slot. Disposal can save the last state, stops rendering,
 * waits while the composer is marked in progress, then shuts it down and reports the cleaned image
 * id. A background task started by the constructor may later call ReinitRender on the current
 * composer, depending on license activation and render size support.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models;
using Common.Core.Models.History;
using Common.ImageProcessing;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Native.Models;
using Common.Web.Licensing;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.Core.Models;
using Prism.Events;
using System.Threading.Tasks;

namespace Luminar5.Core.ImageProcessing
{
    /// <summary>
    /// Implements both the DAM creator interface and the image composer storage interface, so one
    /// instance is both the factory and the holder of the current composer.
    /// </summary>
    public class ImageComposerCreator : Luminar.DAM.Core.Interfaces.IImageComposerCreator, Common.Infrastructure.ImageProcessing.IImageComposerStorage
    {
        private const int DelayForDisposeComposer = 3;

        private readonly IComposerFactory _composerFactory;
        private readonly IRenderManager _renderManager;
        private readonly IImageOperationManager _historyService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStateManager _stateManager;
        private readonly MainContainer _mainContainer;
        private readonly IDispatcher _dispatcher;
        private readonly IPathsProvider _pathsProvider;
        private readonly ILockedToolsHelper _lockedToolsHelper;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IHistoryNavigator _historyNavigator;
        private readonly ILocalOperationManager _localOperationManager;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly IPluginManager _pluginManager;
        private readonly ILicenseChecker _licenseChecker;
        /// <summary>
        /// Model the current composer was built for; IsImageLoaded compares against it by
        /// reference, and CleanCurrentComposer sets it to null so no image counts as loaded.
        /// </summary>
        private IDAMImageModel? _imageModel;
        /// <summary>
        /// Set by RaiseComposerInit and cleared when the current composer is unsubscribed; it
        /// decides whether a repeat open only redisplays or subscribes and raises init again.
        /// </summary>
        private bool _composerInitEventAlreadyRaised;
        /// <summary>
        /// The single parking slot for the last replaced composer, waiting for disposal; placing a
        /// new one here first disposes whatever was already parked.
        /// </summary>
        private IImageComposer? _oldComposer;

        public event Action<RenderImageArgs>? LowImageDataChanged;
        public event Action<IImageHistogram>? HistogramChanged;
        public event Action<ICommonImageInfo?>? DepthMaskChanged;
        public event Action<RenderImageArgs>? ImageDataChanged;
        public event Action<RenderImageArgs>? ImageZoomDataChanged;
        public event Action<IImageComposer?>? ComposerChanged;
        public event Action? ComposerLoading;
        public event Action<bool>? ComposerInit;
        public event Action? ComposerReinit;
        public event Action? ComposerRedisplayed;
        public event Action<IImageComposer?>? ComposerCleaning;
        public event Action<string>? ComposerCleaned;
        public event Action? LayerReseted;
        public event Action? CurrentEditChanged;
        public event Action<CurrentLayerChangedEventArgs>? CurrentLayerChanged;
        public event Action<string>? LayerDisabled;
        public event Action<string>? LayerEnabled;
        public event Action<PresetInfo>? PresetCreated;
        public event Action? PresetApplied;
        public event Action<ProcessingStatusEnum, string>? PresetApplyingStatusChanged;
        public event Action<string>? EditResurrect;
        public event Action<string>? EditRemoved;
        public event Action? CropChanged;

        public IImageComposer? CurrentImageComposer { get; private set; }
        /// <summary>
        /// Empty string when no composer is current, so callers never see null.
        /// </summary>
        public string CurrentImageDocumentGuid => CurrentImageComposer?.ImageGuid ?? string.Empty;

        /// <summary>
        /// Cancels only the delayed background render check started in the constructor.
        /// </summary>
        private readonly CancellationTokenSource _backgroundCheckerCts = new();
        /// <summary>
        /// Set when any low-res frame is relayed and reset at the start of each create call; at
        /// disposal it decides between CancelRender plus ShutDown and ForceShutDown.
        /// </summary>
        private bool _isLowResReceived;
        /// <summary>
        /// Starts true, so InitRender does nothing until the background check sets it from
        /// RenderSizesSupported.
        /// </summary>
        private bool _lowPreview = true;

        /// <summary>
        /// Every dependency is checked with OrThrowIfNull, so a missing service fails construction
        /// rather than a later call.
        /// </summary>
        public ImageComposerCreator(IComposerFactory composerFactory,
            IRenderManager renderManager,
            IImageOperationManager historyService,
            IEventAggregator eventAggregator,
            IDispatcher dispatcher,
            IStateManager stateManager,
            MainContainer mainContainer,
            IPathsProvider pathsProvider,
            ILockedToolsHelper lockedToolsHelper,
            IRightPanelStateReporter rightPanelStateReporter,
            IHistoryNavigator historyNavigator,
            ILocalOperationManager localOperationManager,
            IProcessingStatusReporter processingStatusReporter,
            IPluginManager pluginManager,
            ILicenseChecker licenseChecker)
        {
            _licenseChecker = licenseChecker.OrThrowIfNull();
            _mainContainer = mainContainer.OrThrowIfNull();
            _composerFactory = composerFactory.OrThrowIfNull();
            _renderManager = renderManager.OrThrowIfNull();
            _historyService = historyService.OrThrowIfNull();
            _eventAggregator = eventAggregator.OrThrowIfNull();
            _dispatcher = dispatcher.OrThrowIfNull();
            _stateManager = stateManager.OrThrowIfNull();
            _pathsProvider = pathsProvider.OrThrowIfNull();
            _lockedToolsHelper = lockedToolsHelper.OrThrowIfNull();
            _rightPanelStateReporter = rightPanelStateReporter.OrThrowIfNull();
            _historyNavigator = historyNavigator.OrThrowIfNull();
            _localOperationManager = localOperationManager.OrThrowIfNull();
            _processingStatusReporter = processingStatusReporter.OrThrowIfNull();
            _pluginManager = pluginManager.OrThrowIfNull();

            // The returned task is not awaited; the constructor returns at once and the check runs
            // after its random delay.
            RunRenderAsync(_backgroundCheckerCts.Token);
        }

        /// <summary>
        /// Returns the current composer unless a rebuild is needed. A rebuild is needed when
        /// isForce is set, no composer exists, or a different model is passed, and it only happens
        /// when that model is the selected one. Otherwise the current composer (possibly null) is
        /// returned, after redisplaying or re-initialising it.
        /// </summary>
        public IImageComposer CreateImageComposer(IDAMImageModel imageModel,
            IDAMCatalogPathsProvider catalogPathsProvider,
            ICacheManager cacheManager,
            CancellationToken cancelToken,
            bool isForce)
        {
            _isLowResReceived = false;
            IImageComposer? result = CurrentImageComposer;
            // Example: reopening the same, already loaded model with isForce false skips the
            // rebuild and falls through to the redisplay branch below.
            if(isForce || CurrentImageComposer == null || _imageModel != imageModel)
            {
                // A model that is not the selected one is never built here, even when forced; the
                // call then falls through and returns the current composer.
                if(imageModel == _mainContainer.SelectedModel)
                {
                    _imageModel = imageModel;
                    // As on reinit, the render manager starts at the full model size; a stored crop resizes it below.
                    _renderManager.InitRender(new IntSize(imageModel.Width, imageModel.Height));
                    var imageContext = CreateImageContext(_renderManager.ImageState);
                    StateSettings stateSettings = _stateManager.GetCurrentImageStateSettings();
                    result = CreateImageComposer(imageModel, imageContext, stateSettings,
                        catalogPathsProvider, cacheManager, cancelToken);
                    return result;
                }
            }

            if(CurrentImageComposer != null)
            {
                if(_composerInitEventAlreadyRaised)
                {
                    // this image is already prepared and opened
                    ComposerRedisplayed?.Invoke();
                }
                else
                {
                    // Init was not raised for this composer since its last unsubscribe, so it is
                    // subscribed again before the init event goes out.
                    SubscribeComposer(CurrentImageComposer);
                    RaiseComposerInit();
                }
            }

            return result;
        }

        /// <summary>
        /// Detaches the current composer and parks it for later disposal, without disposing it now.
        /// </summary>
        private void UnsubscribeCurrentComposer()
        {
            IImageComposer? oldComposer = CurrentImageComposer;
            // Current is cleared before any event is raised, so ComposerCleaning handlers already
            // see no current composer.
            _composerInitEventAlreadyRaised = false;
            CurrentImageComposer = null;

            if(oldComposer != null)
            {
                ComposerCleaning?.Invoke(oldComposer);
                _processingStatusReporter.Reset();

                // The composer is cleaned before its handlers are removed, so events it raises
                // while cleaning still reach this class.
                oldComposer.CleanComposer();
                oldComposer.LowImageDataChanged -= RaiseLowImageDataChanged;
                oldComposer.ImageDataChanged -= RaiseImageDataChanged;
                oldComposer.HistogramChanged -= RaiseHistogramChanged;
                oldComposer.DepthMaskChanged -= RaiseDepthMaskChanged;
                oldComposer.LayerReseted -= OnLayerReseted;
                oldComposer.CurrentEditChanged -= OnCurrentEditChanged;
                oldComposer.CurrentLayerChanged -= OnCurrentLayerChanged;
                oldComposer.LayerEnabled -= OnLayerEnabled;
                oldComposer.LayerDisabled -= OnLayerDisabled;
                oldComposer.PresetCreated -= OnPresetCreated;
                oldComposer.PresetApplied -= OnPresetApplied;
                oldComposer.PresetApplyingStatusChanged -= OnPresetApplyingStatusChanged;
                oldComposer.EditRemoved -= OnEditRemoved;
                oldComposer.EditResurrect -= OnEditResurrect;
                oldComposer.CropChanged -= OnCropChanged;

                // Only one composer can be parked; an older one is handed to background disposal
                // with state saving before being replaced.
                if(_oldComposer != null)
                {
                    DisposeOldComposer();
                }

                _oldComposer = oldComposer;
            }
        }

        /// <summary>
        /// Builds an export-only composer for a gallery image. It is never made current or
        /// subscribed, and it gets no render manager, history service or navigator. It uses that
        /// image's own state settings and the not-supported tool list instead of the
        /// panel-dependent locked tools.
        /// </summary>
        public IImageComposer CreateComposerForGalleryImage(IDAMImageModel imageModel, IDAMCatalogPathsProvider catalogPathsProvider, ICacheManager cacheManager)
        {
            _isLowResReceived = false;
            var stateSettings = _stateManager.GetImageStateSettings(imageModel);
            string profile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
            IReadOnlyList<string> lockedTools = _lockedToolsHelper.GetNotSupportedTools();

            Common.ImageProcessing.Base.IComposer composer = _composerFactory.CreateComposerOnlyForExport(imageModel.GetImagePath(),
                _pathsProvider.GetTemplatesCollectionsFolderPath(), stateSettings, profile, lockedTools, true, imageModel.Guid);

            // The nulls are the render manager, history service and history navigator arguments,
            // so this composer stays detached from the editing view.
            ImageComposer result = new ImageComposer(composer, null, imageModel, null, null, catalogPathsProvider,
                cacheManager, _eventAggregator, _stateManager, _processingStatusReporter, _dispatcher);

            // Has an effect only after the background check has cleared _lowPreview.
            InitRender(result);
            return result;
        }

        public bool IsImageLoaded(IDAMImageModel imageModel)
        {
            return CurrentImageComposer != null && _imageModel == imageModel;
        }

        public bool IsCurrentImageLoaded()
        {
            return IsImageLoaded(_mainContainer.SelectedModel);
        }

        /// <summary>
        /// Any exception from the factory is caught and null is returned, so callers must handle a
        /// null preview.
        /// </summary>
        public ICommonImageInfo GetPreview(string filePath, StateSettings stateSettings, IntSize size, string colorProfileFile)
        {
            try
            {
                return _composerFactory.CreatePreview(filePath, stateSettings, size, colorProfileFile);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the composer for the selected image from its saved state. It does nothing
        /// unless that image is the one loaded.
        /// </summary>
        public void ReinitComposer(IDAMCatalogPathsProvider catalogPathsProvider, ICacheManager cacheManager)
        {
            if(!IsImageLoaded(_mainContainer.SelectedModel))
                return;

            // Saving the state first lets the forced rebuild below read the latest edits through
            // the state manager.
            CurrentImageComposer?.UpdatSavedImageState();
            UnsubscribeCurrentComposer();
            // The render manager is reset to the full image size before rebuilding; a stored crop
            // then shrinks it during creation.
            _renderManager.InitRender(new IntSize(_imageModel!.Width, _imageModel.Height));
            CreateImageComposer(_imageModel, catalogPathsProvider,
                cacheManager, CancellationToken.None, true);
            // Raised through InvokeAsync, so ComposerReinit handlers run later on the dispatcher,
            // after the rebuild has returned.
            RaiseComposerReinit();
        }

        public void RaiseReinitComposerEvents()
        {
            if(IsImageLoaded(_mainContainer.SelectedModel))
            {
                RaiseComposerReinit();
            }
        }

        /// <summary>
        /// Clearing the model first makes IsImageLoaded false for every model. The composer just
        /// parked by the unsubscribe is then disposed in the background, saving its last state only
        /// when asked.
        /// </summary>
        public void CleanCurrentComposer(bool isNeedSaveLastState)
        {
            _imageModel = null;
            UnsubscribeCurrentComposer();
            DisposeOldComposer(isNeedSaveLastState);
        }

        /// <summary>
        /// Unlike DisposeOldComposer, the final parked composer is disposed on the caller's await,
        /// so shutdown completes only after it is gone. A composer displaced from the slot during
        /// the unsubscribe is still disposed in the background.
        /// </summary>
        public async Task ShutdownAsync()
        {
            UnsubscribeCurrentComposer();

            if (_oldComposer != null)
            {
                var oldComposer = _oldComposer;
                _oldComposer = null;
                await DisposeComposerAsync(oldComposer);
            }
        }

        /// <summary>
        /// Empties the slot before starting the task, so a second call does not dispose the same
        /// composer twice; completion and errors are not observed.
        /// </summary>
        private void DisposeOldComposer(bool isNeedSaveLastState = true)
        {
            if(_oldComposer != null)
            {
                var oldComposer = _oldComposer;
                _oldComposer = null;
                Task.Run(async () =>
                {
                    await DisposeComposerAsync(oldComposer, isNeedSaveLastState);
                }).DontAwait();
            }
        }

        /// <summary>
        /// Chooses how to stop rendering. Example: when a low-res frame has arrived, rendering is
        /// cancelled and isForce is false, so the later ShutDown still runs. When none has arrived,
        /// ForceShutDown is used and ShutDown is skipped.
        /// </summary>
        private void CancelRenderComposer(IImageComposer? composer, out bool isForce)
        {
            if(_isLowResReceived)
            {
                composer?.CancelRender();
                isForce = false;
                return;
            }
            composer?.ForceShutDown();
            isForce = true;
        }

        /// <summary>
        /// Order matters: save state, stop rendering, dispose the preset preview generator, wait
        /// for work in progress, shut down, dispose, and finally report the cleaned id.
        /// </summary>
        private async Task DisposeComposerAsync(IImageComposer imageComposer, bool isNeedSaveLastState = true)
        {
            if(isNeedSaveLastState)
            {
                await imageComposer.SaveLastStateAsync();
            }

            CancelRenderComposer(imageComposer, out bool isForce);
            // Yields so the rest runs as a continuation rather than inline in the caller's
            // synchronous part.
            await Task.Yield();
            // The property is set to null before its disposal is awaited, so the composer never
            // points at a generator being disposed.
            if(imageComposer.PresetPreviewGenerator != null)
            {
                var presetGenerator = imageComposer.PresetPreviewGenerator;
                imageComposer.PresetPreviewGenerator = null;
                await presetGenerator.DisposeComposerAsync();
            }

            // Is need for prevent data race ImageComposer.SetCurrentImageState with ShutDown
            // IImageComposer.IsComposerInProgress
            TimeSpan timeLimit = TimeSpan.FromMinutes(3);
            DateTime startTime = DateTime.Now;
            // Polls every 300 ms for up to 3 minutes, about 600 checks; after that the shutdown
            // proceeds even if the composer is still marked in progress.
            while (imageComposer.IsComposerInProgress && (DateTime.Now - startTime) < timeLimit)
            {
                await Task.Delay(300);
            }
            if (!isForce)
                imageComposer.ShutDown();
            imageComposer.Dispose();
            // The id is read after Dispose, so it must remain readable on a disposed composer.
            ComposerCleaned?.Invoke(imageComposer.MiplImageId);
        }

        /// <summary>
        /// Creates the composer through the factory, fits it to any stored crop, wraps it, and
        /// publishes it as current. Cancellation is checked before and after the native composer is
        /// created. Either way the current composer is returned unchanged, and it may be null.
        /// </summary>
        private IImageComposer CreateImageComposer(IDAMImageModel imageModel, ImageContext imageContext,
            StateSettings stateSettings, IDAMCatalogPathsProvider catalogPathsProvider, ICacheManager cacheManager, CancellationToken cancelToken)
        {
            if(cancelToken.IsCancellationRequested)
            {
                return CurrentImageComposer!;
            }
            RaiseComposerLoading();
            string profile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
            IReadOnlyList<string> lockedTools = GetLockedTools();

            // In plugin mode an empty id is passed to the factory instead of the model guid.
            string imageId = _pluginManager.IsPluginMode ? string.Empty : imageModel.Guid;

            Common.ImageProcessing.Base.IComposer composer = _composerFactory.CreateComposer(
                imageModel.GetImagePath(), _pathsProvider.GetTemplatesCollectionsFolderPath(),
                stateSettings, profile, lockedTools, false, imageId);

            Common.ImageProcessing.Primitives.ICropAdjustment cropAdjustment = composer.GetCropDescription();
            // A stored crop resizes the image storage to the crop size, and a fresh context is
            // built from the resized state, so rendering uses cropped dimensions rather than the
            // full size set earlier.
            if(cropAdjustment is not null && cropAdjustment.CropSize != IntSize.Empty)
            {
                _renderManager.ImageStorage.SetImageSize(cropAdjustment.CropSize);
                ImageContext context = CreateImageContext(_renderManager.ImageState);
                composer.SetContext(context);
            }
            // A cancellation that arrives after the native composer exists shuts it down with
            // ForceShutDown, so nothing is published.
            if (cancelToken.IsCancellationRequested)
            {
                composer.ForceShutDown();
                return CurrentImageComposer!;
            }
            var result = new ImageComposer(composer, _renderManager, imageModel, _historyService,
                                _historyNavigator, catalogPathsProvider, cacheManager, _eventAggregator,
                                _stateManager, _processingStatusReporter, _dispatcher);
            // Marked in progress while it is published, so a concurrent DisposeComposerAsync on it
            // waits instead of shutting it down mid-setup.
            result.IsComposerInProgress = true;

            // Making the new composer current parks the previous one. That one is disposed only
            // after the init event and the initial images have been delivered.
            UpdateCurrentComposer(result);
            RaiseComposerInit();
            UpdateUIAfterInitComposer(composer);
            DisposeOldComposer();
            result.IsComposerInProgress = false;

            // Runs after publishing, so a ReinitRender can apply to a fully set up composer.
            InitRender(result);
            return result;
        }

        /// <summary>
        /// Besides swapping and subscribing the composer, it clears the image operation history and
        /// local operations, so no undo steps carry over to the new image.
        /// </summary>
        private void UpdateCurrentComposer(ImageComposer composer)
        {
            SetCurrentComposer(composer);

            ComposerChanged?.Invoke(composer);
            _historyService.Clear();
            _localOperationManager.Clear();
            // Current is read back after the swap; if the composer already was current,
            // SetCurrentComposer skipped the swap and the same composer is subscribed again.
            var proc = CurrentImageComposer;
            SubscribeComposer(proc);
        }

        /// <summary>
        /// Mirrors the removals in UnsubscribeCurrentComposer; an event added here must also be
        /// removed there, or disposed composers keep calling this class.
        /// </summary>
        private void SubscribeComposer(IImageComposer? newComposer)
        {
            if (newComposer != null)
            {
                newComposer.ImageDataChanged += RaiseImageDataChanged;
                newComposer.LowImageDataChanged += RaiseLowImageDataChanged;
                newComposer.HistogramChanged += RaiseHistogramChanged;
                newComposer.DepthMaskChanged += RaiseDepthMaskChanged;
                newComposer.LayerReseted += OnLayerReseted;
                newComposer.CurrentEditChanged += OnCurrentEditChanged;
                newComposer.CurrentLayerChanged += OnCurrentLayerChanged;
                newComposer.LayerEnabled += OnLayerEnabled;
                newComposer.LayerDisabled += OnLayerDisabled;
                newComposer.PresetCreated += OnPresetCreated;
                newComposer.PresetApplied += OnPresetApplied;
                newComposer.PresetApplyingStatusChanged += OnPresetApplyingStatusChanged;
                newComposer.EditRemoved += OnEditRemoved;
                newComposer.EditResurrect += OnEditResurrect;
                newComposer.CropChanged += OnCropChanged;
            }
        }

        /// <summary>
        /// Pushes the factory's initial histogram, low-res and full images to subscribers before
        /// any new render, then asks the current composer to raise its update.
        /// </summary>
        private void UpdateUIAfterInitComposer(Common.ImageProcessing.Base.IComposer composer)
        {
            UpdateHistogram(composer);
            UpdateLowRes(composer);
            UpdateImage(composer);
            CurrentImageComposer?.RaiseUpdateComposer();
        }

        /// <summary>
        /// Returns null outside the edit panel, so the factory then receives no locked tools.
        /// </summary>
        private IReadOnlyList<string> GetLockedTools()
        {
            if(!_rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.EditPanel))
            {
                return null;
            }
            return _lockedToolsHelper.GetLockedTools();
        }

        private void OnPresetApplied()
        {
            PresetApplied?.Invoke();
        }

        /// <summary>
        /// A finished status first tells the render manager that rendering finished, then forwards
        /// the status to subscribers.
        /// </summary>
        private void OnPresetApplyingStatusChanged(ProcessingStatusEnum status, string guid)
        {
            if(status == ProcessingStatusEnum.Finished)
            {
                _renderManager.RenderFinished();
            }
            PresetApplyingStatusChanged?.Invoke(status, guid);
        }

        /// <summary>
        /// Subscribers are notified before the current composer's state is dumped with false.
        /// </summary>
        private void OnLayerReseted()
        {
            LayerReseted?.Invoke();
            CurrentImageComposer?.DumpState(false);
        }

        private void OnLayerDisabled(string layerId)
        {
            LayerDisabled?.Invoke(layerId);
        }

        private void OnLayerEnabled(string layerId)
        {
            LayerEnabled?.Invoke(layerId);
        }

        private void OnCurrentEditChanged()
        {
            CurrentEditChanged?.Invoke();
        }

        private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e)
        {
            CurrentLayerChanged?.Invoke(e);
        }

        /// <summary>
        /// Passing the composer that is already current does nothing, so it is neither unsubscribed
        /// nor parked.
        /// </summary>
        private void SetCurrentComposer(ImageComposer composer)
        {
            if(CurrentImageComposer != null && CurrentImageComposer.Equals(composer))
            {
                return;
            }

            UnsubscribeCurrentComposer();
            CurrentImageComposer = composer;
        }

        /// <summary>
        /// The navigator gets the current composer before ComposerInit fires; the flag tells
        /// handlers whether the loaded model is raw, and is false when no model is set.
        /// </summary>
        private void RaiseComposerInit()
        {
            _historyNavigator.SetCurrentComposer(CurrentImageComposer);
            ComposerInit?.Invoke(_imageModel != null && _imageModel.IsRaw);
            _composerInitEventAlreadyRaised = true;
        }

        private void RaiseComposerLoading()
        {
            ComposerLoading?.Invoke();
        }

        private void OnPresetCreated(PresetInfo info)
        {
            PresetCreated?.Invoke(info);
        }

        private void UpdateHistogram(Common.ImageProcessing.Base.IComposer composer)
        {
            var initialHistogram = composer.InitialHistogram;
            if(initialHistogram != null)
            {
                RaiseHistogramChanged(initialHistogram);
            }
        }

        /// <summary>
        /// Skipped when the factory produced no low-res image or no model is loaded, since the args
        /// need the model guid.
        /// </summary>
        private void UpdateLowRes(Common.ImageProcessing.Base.IComposer composer)
        {
            ICommonImageInfo initialLowRes = composer.InitialLowRes;
            if (initialLowRes != null && _imageModel != null)
            {
                var args = new RenderImageArgs(_imageModel.Guid, initialLowRes, composer.InitialCompareLowRes,
                    WrapRenderResultStatusEnum.Success);

                RaiseLowImageDataChanged(args);
            }
        }

        /// <summary>
        /// Goes through RaiseImageDataChanged, so the initial full image reaches subscribers only
        /// if its render rect is visible.
        /// </summary>
        private void UpdateImage(Common.ImageProcessing.Base.IComposer composer)
        {
            ICommonImageInfo initialImage = composer.InitialImage;
            if (initialImage != null && _imageModel != null)
            {
                var args = new RenderImageArgs(_imageModel.Guid, initialImage, composer.InitialCompareImage,
                    WrapRenderResultStatusEnum.Success);

                RaiseImageDataChanged(args);
            }
        }

        /// <summary>
        /// A low-res frame is relayed as ImageDataChanged, synchronously on the dispatcher, and
        /// then as LowImageDataChanged on the calling thread; it also records that low-res arrived,
        /// which changes how disposal stops rendering.
        /// </summary>
        private void RaiseLowImageDataChanged(RenderImageArgs args)
        {
            _isLowResReceived = true;
            _dispatcher.Invoke(() =>
            {
                ImageDataChanged?.Invoke(args);
            });
            LowImageDataChanged?.Invoke(args);
        }

        /// <summary>
        /// Marshals the histogram to the dispatcher with a blocking Invoke.
        /// </summary>
        private void RaiseHistogramChanged(IImageHistogram imageHistogram)
        {
            _dispatcher.Invoke(() =>
            {
                HistogramChanged?.Invoke(imageHistogram);
            });
        }

        private void RaiseDepthMaskChanged(ICommonImageInfo image)
        {
            _dispatcher.Invoke(() =>
            {
                DepthMaskChanged?.Invoke(image);
            });
        }

        private void OnEditRemoved(string editId)
        {
            EditRemoved?.Invoke(editId);
        }

        private void OnEditResurrect(string editId)
        {
            EditResurrect?.Invoke(editId);
        }

        private void OnCropChanged()
        {
            CropChanged?.Invoke();
        }

        private void RaiseComposerReinit()
        {
            _dispatcher.InvokeAsync(() =>
            {
                ComposerReinit?.Invoke();
            });
        }

        /// <summary>
        /// A full-resolution frame from the composer is relayed as ImageZoomDataChanged, and only
        /// when the current composer reports its render rect as visible; frames arriving with no
        /// current composer are dropped.
        /// </summary>
        private void RaiseImageDataChanged(RenderImageArgs args)
        {
            if (CurrentImageComposer != null && CurrentImageComposer.IsRenderVisibleRect(args.MiplImage.GetRenderRect()))
            {
                _dispatcher.Invoke(() =>
                {
                    ImageZoomDataChanged?.Invoke(args);
                });
            }
        }

        /// <summary>
        /// Builds the render context from the visible rect and the zoomed size for that rect.
        /// </summary>
        private ImageContext CreateImageContext(IImageState imageState)
        {
            IntRect rect = imageState.GetVisibleImageRect();
            // Example: an empty visible rect for a 6000 by 4000 model becomes the rect at 0,0 with
            // size 6000 by 4000, and the zoom size is computed for it.
            if (rect == IntRect.Empty && _imageModel != null) //size for state in DiskCache
            {
                rect = new IntRect(0, 0, new IntSize(_imageModel.Width, _imageModel.Height));
            }
            IntSize imageSize = imageState.GetZoomImageSize(rect.Size);

            return new ImageContext(imageSize, rect);
        }

        /// <summary>
        /// Background check started by the constructor; every exception, including cancellation of
        /// the delay, is caught and ends it silently.
        /// </summary>
        private async Task RunRenderAsync(CancellationToken token)
        {
            try
            {
                // Next(1, 4) gives 1, 2 or 3, so the wait is a whole number of minutes from one to
                // three.
                await Task.Delay(TimeSpan.FromMinutes(new Random().Next(1, 4)), token);
                if(token.IsCancellationRequested)
                {
                    return;
                }
                if(_licenseChecker.IsActivated)
                {
                    var info = new ImageRenderInfo();
                    // A false result clears _lowPreview, so InitRender calls ReinitRender on the
                    // current composer now and on each composer created afterwards.
                    _lowPreview = info.RenderSizesSupported();
                    InitRender(CurrentImageComposer);
                }
                else
                {
                    // When not activated, the check starts again with a new random delay; the call
                    // is not awaited.
                    RunRenderAsync(token);
                }
            }
            catch { }
        }

        /// <summary>
        /// Calls ReinitRender only when _lowPreview is false and a composer is given; a null
        /// composer is ignored.
        /// </summary>
        private void InitRender(IImageComposer composer)
        {
            if(!_lowPreview && composer != null)
            {
                composer.ReinitRender();
            }
        }
    }
}
