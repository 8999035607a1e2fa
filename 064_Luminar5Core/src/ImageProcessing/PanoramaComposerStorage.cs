/*
 * Keeps at most one current panorama composer, built through the composer factory from still
 * images, video frames or HDR brackets, and relays its events to its own subscribers, mostly
 * marshalled through the dispatcher. Each CreateImageComposer overload builds the new composer
 * first, then unsubscribes, cleans and disposes the old one before installing and subscribing the
 * new one. Render results with a non-OK status go out as RenderFailed; full-quality frames are
 * passed on only when they match the current visible rect. When a panorama reports it has loaded,
 * the render manager is sized to the canvas, the projection type is reapplied and ComposerLoading
 * and then ComposerLoaded are raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Logics.Loggers;
using Common.Native.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Prism.Events;

namespace Luminar5.Core.ImageProcessing
{
    public class PanoramaComposerStorage : IPanoramaComposerStorage
    {
        private readonly IComposerFactory _composerFactory;
        private readonly IPanoramaRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;

        public event Action<RenderImageArgs> ImageDataChanged;
        public event Action<RenderImageArgs> ImageZoomDataChanged;
        public event Action<RenderImageArgs> PreviewExportChanged;
        public event Action<WrapRenderResultStatusEnum> RenderFailed;
        public event Action<RenderImageArgs, IntRect> UnderlayDataChanged;
        public event Action ComposerLoading;
        public event Action<bool> ComposerLoaded;
        public event Action<float> PanoramaLoadPhaseChanged;
        
        /// <summary>
        /// Passed to ParentGridSizeChanged whenever the canvas size changes, so the view is
        /// refitted to this size.
        /// </summary>
        private Size _renderSize;
        
        /// <summary>
        /// Remembered so the projection chosen before loading finishes can be reapplied in
        /// InitComposer once the panorama reports it has loaded.
        /// </summary>
        private WarpTypeEnum _currentWarpTypeEnum;
        
        public IPanoramaComposer CurrentImageComposer { get; private set; }

        public PanoramaComposerStorage(IComposerFactory composerFactory, IPanoramaRenderManager renderManager,
            IEventAggregator eventAggregator, IDispatcher dispatcher) 
        {
            _dispatcher = dispatcher;
            _composerFactory = composerFactory;
            _renderManager = renderManager;
            _eventAggregator = eventAggregator;
        }

        public void CreateImageComposer(IEnumerable<IDAMImageModel> imageModels, 
            PanoramaSettings panoramaSettings,
            Size renderSize,
            WarpTypeEnum warpTypeEnum)
        {
            _renderSize = renderSize;
            _currentWarpTypeEnum = warpTypeEnum;
            
            // Falls back to the default profile when no monitor profile is known.
            var colorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;

            // Video models are left out of the path list, yet the full model sequence, videos
            // included, goes to the composer below.
            var paths = imageModels.Where(x=>!x.IsVideo).Select(x => x.GetImagePath()).ToList();
            var panorama = _composerFactory.CreatePanorama(paths, panoramaSettings, colorProfile);
            // The new composer is built before the old one is cleaned, so if the factory throws,
            // the current composer stays in place and subscribed.
            var composer = new PanoramaComposer(panorama, _renderManager, imageModels, _eventAggregator);

            CleanCurrentComposer();

            CurrentImageComposer = composer;
            
            SubscribeComposer(composer);
        }

        /// <summary>
        /// Video overload: the frame range, indices and regions go to the factory unchanged, and
        /// the resulting composer holds no image models.
        /// </summary>
        public void CreateImageComposer(string videoPath,
            Size renderSize,
            WarpTypeEnum warpTypeEnum,
            int startFrame,
            int stopFrame,
            IEnumerable<int> indices,
            IEnumerable<IntRect> rois)
        {
            _renderSize = renderSize;
            _currentWarpTypeEnum = warpTypeEnum;

            var panorama = _composerFactory.CreatePanoramaFromVideo(videoPath, startFrame, stopFrame, indices, rois);
            var composer = new PanoramaComposer(panorama, _renderManager, _eventAggregator);

            CleanCurrentComposer();

            CurrentImageComposer = composer;
            
            SubscribeComposer(composer);
        }

        /// <summary>
        /// HDR overload: the bracket path groups and settings go to the factory unchanged; it
        /// follows the same replace-and-subscribe order as the other overloads.
        /// </summary>
        public void CreateImageComposer(IEnumerable<IEnumerable<string>> brackets,
            PanoramaSettings panoramaSettings,
            ExtensionHDRSettings hdrSettings,
            Size renderSize,
            WarpTypeEnum warpTypeEnum)
        {
            _renderSize = renderSize;
            _currentWarpTypeEnum = warpTypeEnum;
            var panorama = _composerFactory.CreateHDRPanorama(brackets, panoramaSettings, hdrSettings);
            var composer = new PanoramaComposer(panorama, _renderManager, _eventAggregator);

            CleanCurrentComposer();

            CurrentImageComposer = composer;

            SubscribeComposer(composer);
        }

        public void ChangeProjectionType(WarpTypeEnum warpTypeEnum)
        {
            // Stored even when no composer exists, so the next InitComposer applies it.
            _currentWarpTypeEnum = warpTypeEnum;
            CurrentImageComposer?.ChangeProjectionType(_currentWarpTypeEnum);
        }

        public void CancelAll()
        {
            CurrentImageComposer?.CancelAll();
        }

        /// <summary>
        /// CurrentImageComposer is cleared before unsubscribing, so handlers that check it for null
        /// ignore any event the old composer raises while it is being torn down.
        /// </summary>
        public void CleanCurrentComposer()
        {
            var oldComposer = CurrentImageComposer;
            CurrentImageComposer = null;
            
            if (oldComposer != null)
            {
                UnsubscribeCurrentComposer(oldComposer);
                oldComposer.Dispose();
            }
        }
        
        private void RaiseComposerLoaded(bool isLoad)
        {
            ComposerLoaded?.Invoke(isLoad);
        }

        private void SubscribeComposer(IPanoramaComposer newComposer)
        {
            if (newComposer != null)
            {
                newComposer.ImageDataChanged += RaiseImageDataChanged;
                newComposer.LowImageDataChanged += RaiseLowImageDataChanged;
                newComposer.UnderlayDataChanged += RaiseUnderlayDataChanged;
                newComposer.PreviewExportChanged += RaisePreviewExportChanged;
                newComposer.PanoramaLoaded += OnPanoramaLoaded;
                newComposer.PanoramaLoadPhaseChanged += OnPanoramaLoadPhaseChanged;
            }
        }

        private void OnPanoramaLoadPhaseChanged(float percent)
        {
            PanoramaLoadPhaseChanged?.Invoke(percent);
        }

        private void RaiseComposerLoading()
        {
            ComposerLoading?.Invoke();
        }

        /// <summary>
        /// Runs on the dispatcher and checks the canvas size before relaying, so subscribers see
        /// underlay data only after the render manager has been resized; SetCanvas tolerates a null
        /// composer.
        /// </summary>
        private void RaiseUnderlayDataChanged(RenderImageArgs args, IntRect rect)
        {
            _dispatcher.Invoke(() =>
            {
                var composer = CurrentImageComposer;
                SetCanvas(composer);
                UnderlayDataChanged?.Invoke(args, rect);
            });
        }

        /// <summary>
        /// A failed load raises ComposerLoaded(false) without initializing anything; a successful
        /// one initializes the render manager, sets the starting region from rect and only then
        /// raises ComposerLoaded(true), after ComposerLoading.
        /// </summary>
        private void OnPanoramaLoaded(bool isLoaded, IntRect rect)
        {
            if (CurrentImageComposer != null)
            {
                if (!isLoaded)
                {
                    RaiseComposerLoaded(isLoaded);
                    return;
                }

                var composer = CurrentImageComposer;
                
                InitComposer(composer);
                
                _renderManager.ImageState.SetGoodStartingRoi(rect);

                RaiseComposerLoaded(isLoaded);
            }
        }

        /// <summary>
        /// Low-resolution frames are re-raised as ImageDataChanged, while full-resolution frames go
        /// out as ImageZoomDataChanged below; events arriving after the composer was cleared are
        /// ignored.
        /// </summary>
        private void RaiseLowImageDataChanged(RenderImageArgs args)
        {
            if (CurrentImageComposer != null)
            {
                if (args.Status != WrapRenderResultStatusEnum.StatusOK)
                {
                    _dispatcher.Invoke(() =>
                    {
                        RenderFailed?.Invoke(args.Status);
                    });
                    return;
                }

                _dispatcher.Invoke(() =>
                {
                    ImageDataChanged?.Invoke(args);
                });
            }
        }
        
        private void RaiseImageDataChanged(RenderImageArgs args)
        {
            if (CurrentImageComposer != null)
            {
                if (args.Status != WrapRenderResultStatusEnum.StatusOK)
                {
                    _dispatcher.Invoke(() =>
                    {
                        RenderFailed?.Invoke(args.Status);
                    });
                    return;
                }

                // Frames whose render rect no longer equals the visible rect, for example after a
                // pan while rendering, are dropped without any event.
                var isImageValid = CurrentImageComposer.IsRenderVisibleRect(
                    args.MiplImage.GetRenderRect());

                if (isImageValid)
                {
                    _dispatcher.Invoke(() =>
                    {
                        ImageZoomDataChanged?.Invoke(args);
                    });
                }
            }
        }
         
         /// <summary>
         /// Unlike the image-data relays this does not check CurrentImageComposer, so export
         /// previews are relayed even when no composer is current.
         /// </summary>
         private void RaisePreviewExportChanged(RenderImageArgs args)
        {
            if (args.Status != WrapRenderResultStatusEnum.StatusOK)
            {
                _dispatcher.Invoke(() =>
                {
                    RenderFailed?.Invoke(args.Status);
                });
                return;
            }
            
            _dispatcher.Invoke(() =>
            {
                PreviewExportChanged?.Invoke(args);
            });
        }

        /// <summary>
        /// Sizes the renderer from the canvas before syncing the cached canvas size and view, then
        /// applies the stored projection and announces loading.
        /// </summary>
        private void InitComposer(IPanoramaComposer composer)
        {
            _renderManager.InitRender(composer.GetCanvasSize());
            
            SetCanvas(composer);
            
            composer.ChangeProjectionType(_currentWarpTypeEnum);
            
            RaiseComposerLoading();
        }

        /// <summary>
        /// Acts only when the live canvas size differs from the cached one; if the cache holds
        /// 8000x2000 and a projection change yields 8400x2000, the cache is refreshed, the image
        /// storage resized, the view refitted to _renderSize and the context resent, while a repeat
        /// call with 8400x2000 does nothing.
        /// </summary>
        private void SetCanvas(IPanoramaComposer composer)
        {
            if (composer != null)
            {
                var canvasSize = composer.GetCanvasSize();
                
                if (canvasSize != composer.CanvasSize)
                {
                    composer.InitCanvasSize();
                
                    _renderManager.ImageStorage?.SetImageSize(canvasSize);

                    _renderManager.ImageState?.ParentGridSizeChanged(_renderSize);
                    
                    composer.RaiseUpdateComposer();
                }
            }
        }

        /// <summary>
        /// CleanComposer runs first so the composer stops listening to the panorama before this
        /// storage stops listening to the composer.
        /// </summary>
        private void UnsubscribeCurrentComposer(IPanoramaComposer oldComposer)
        {
            if (oldComposer != null)
            {
                oldComposer.CleanComposer();
                oldComposer.LowImageDataChanged -= RaiseLowImageDataChanged;
                oldComposer.ImageDataChanged -= RaiseImageDataChanged;
                oldComposer.UnderlayDataChanged -= RaiseUnderlayDataChanged;
                oldComposer.PreviewExportChanged -= RaisePreviewExportChanged;
                oldComposer.PanoramaLoaded -=OnPanoramaLoaded;
                oldComposer.PanoramaLoadPhaseChanged -= OnPanoramaLoadPhaseChanged;
            }
        }
    }
}
