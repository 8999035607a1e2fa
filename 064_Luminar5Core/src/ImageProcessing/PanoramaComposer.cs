/*
 * Wraps a panorama engine object and relays its render, underlay, crop, export and load-progress
 * events outward, wrapping each render result in a RenderImageArgs stamped with this instance's
 * GUID. Most public methods forward straight to the panorama. Changes to the monitor color profile
 * (received through Prism's event aggregator) and to the render manager's image state are pushed
 * back into the panorama, the latter as an ImageContext holding the visible rectangle and zoomed
 * size. CleanComposer detaches the panorama handlers and the color-profile subscription. Dispose
 * detaches from the render manager and disposes the panorama.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.UI.Events;
using Common.UI.Events.SystemEvents;
using Luminar.DAM.Core.Models;
using Prism.Events;
using ICropAdjustment = Common.ImageProcessing.Primitives.ICropAdjustment;

namespace Luminar5.Core.ImageProcessing
{
    public class PanoramaComposer : IPanoramaComposer, IDisposable
    {
        private readonly IPanorama _composer;
        private readonly IPanoramaRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPerformanceLogger _logger;
        /// <summary>
        /// Token returned by the aggregator subscription, kept so CleanComposer can remove exactly
        /// that handler; the second constructor never sets it.
        /// </summary>
        private readonly SubscriptionToken _colorProfileChangedToken;
        
        private ICropAdjustment _cropDescription;
        private List<IDAMImageModel> _imageModels;

        public event Action<RenderImageArgs> ImageDataChanged;
        public event Action<RenderImageArgs> LowImageDataChanged;
        public event Action<RenderImageArgs> PreviewExportChanged; 
        public event Action<RenderImageArgs, IntRect> UnderlayDataChanged;
        public event Action<IExportImageInfo> ExportRequested; 
        public event Action<ICommonImageInfo, IntRect> CropEntered;
        public event Action<bool, IntRect> PanoramaLoaded;
        public event Action<float> PanoramaLoadPhaseChanged;
        public event Action<IntRect> AutoCropRectChanged;
        public event Action CropResultReceived;

        /// <summary>
        /// Fixed for the lifetime of the instance; every RenderImageArgs raised here carries it so
        /// receivers can tell which composer produced a frame.
        /// </summary>
        public string PanoramaGuid => _guid;
        /// <summary>
        /// Cached copy of the panorama canvas size, refreshed only by InitCanvasSize; the storage
        /// compares it with GetCanvasSize to detect a size change.
        /// </summary>
        public IntSize CanvasSize { get; private set; }

        private string _guid = Guid.NewGuid().ToString();

        /// <summary>
        /// Constructor for panoramas built from a list of image models; unlike the other
        /// constructor it also listens for monitor color-profile changes.
        /// </summary>
        public PanoramaComposer(IPanorama composer, IPanoramaRenderManager renderManager,
            IEnumerable<IDAMImageModel> imageModels, IEventAggregator eventAggregator)
        {
            _logger = LoggersFactory.CreatePerformanceLogger();
            
            // Handlers are attached before _composer is assigned, and each data handler checks
            // _composer for null, so any data event raised in that window is dropped instead of
            // relayed.
            Subscribe(composer);
            _composer = composer;
            _renderManager = renderManager;
            // ToList takes a snapshot, so later changes to the caller's sequence do not affect
            // this instance.
            _imageModels = imageModels.ToList();
            _eventAggregator = eventAggregator;
            
            _colorProfileChangedToken = _eventAggregator
                .GetEvent<MonitorColorProfileChanged>()
                .Subscribe(payload => OnColorProfileChanged(payload.ColorProfilePath));
            
            ((ICommonRenderManager) _renderManager).ImageStateInfoChanged += OnImageStateInfoChanged;
        }
        
        /// <summary>
        /// Constructor used for video and HDR panoramas; it keeps no image models and does not
        /// subscribe to color-profile changes.
        /// </summary>
        public PanoramaComposer(IPanorama composer, IPanoramaRenderManager renderManager, IEventAggregator eventAggregator)
        {
            _logger = LoggersFactory.CreatePerformanceLogger();

            Subscribe(composer);
            _composer = composer;
            _renderManager = renderManager;
            _eventAggregator = eventAggregator;
            
            ((ICommonRenderManager) _renderManager).ImageStateInfoChanged += OnImageStateInfoChanged;
        }
        
        /// <summary>
        /// Hooks the eight panorama events whose handlers below re-raise them; crop and export
        /// events pass their arguments through unchanged.
        /// </summary>
        private void Subscribe(IPanorama composer)
        {
            composer.ImageDataChanged += OnImageDataChanged;
            composer.LowImageDataChanged += OnLowImageDataChanged;
            composer.UnderlayDataChanged += OnUnderlayDataChanged;
            composer.CropEnterRequested += OnCropEntered;
            composer.PreviewExportChanged += OnPreviewExportChanged;
            composer.PanoramaLoaded += OnPanoramaLoaded;
            composer.PanoramaLoadPhaseChanged += OnPanoramaLoadPhaseChanged;
            composer.ExportRequested += OnExportRequested;
        }

        private void OnPanoramaLoadPhaseChanged(float percent)
        {
             PanoramaLoadPhaseChanged?.Invoke(percent);
        }

        private void OnPanoramaLoaded(bool isLoaded, IntRect rect)
        {
             PanoramaLoaded?.Invoke(isLoaded, rect);
        }

        private void OnExportRequested(IExportImageInfo exportImageInfo)
        {
            ExportRequested?.Invoke(exportImageInfo);
        }

        private void OnColorProfileChanged(string profile)
        {
            _composer.SetColorProfile(profile);
        }

        /// <summary>
        /// Render results are relayed only once _composer is set; the result is wrapped with _guid
        /// so the storage can later read its status and render rect.
        /// </summary>
        private void OnImageDataChanged(RenderDataResult renderDataResult)
        {
            if (_composer != null)
            {
                var renderImageArgs = new RenderImageArgs(_guid, renderDataResult);
                ImageDataChanged?.Invoke(renderImageArgs);
            }
        }

        private void OnLowImageDataChanged(RenderDataResult renderDataResult)
        {
            if (_composer != null)
            {
                var renderImageArgs = new RenderImageArgs(_guid, renderDataResult);
                LowImageDataChanged?.Invoke(renderImageArgs);
            }
        }

        /// <summary>
        /// Underlay data arrives as image info rather than a render result, so it uses the other
        /// RenderImageArgs constructor; the rect is passed alongside unchanged.
        /// </summary>
        private void OnUnderlayDataChanged(ICommonImageInfo imageInfo, IntRect rect)
        {
            if (_composer != null)
            {
                var renderImageArgs = new RenderImageArgs(_guid, imageInfo);
                
                UnderlayDataChanged?.Invoke(renderImageArgs, rect);
            }
        }

        private void OnPreviewExportChanged(RenderDataResult renderDataResult)
        {
            if (_composer != null)
            {
                var renderImageArgs = new RenderImageArgs(_guid, renderDataResult);
                
                PreviewExportChanged?.Invoke(renderImageArgs);
            }
        }

        /// <summary>
        /// Must run before Dispose when a composer is replaced; the storage's CleanCurrentComposer
        /// calls it through UnsubscribeCurrentComposer and then disposes.
        /// </summary>
        public void CleanComposer()
        {
            _composer.ImageDataChanged -= OnImageDataChanged;
            _composer.LowImageDataChanged -= OnLowImageDataChanged;
            _composer.UnderlayDataChanged -= OnUnderlayDataChanged;
            _composer.CropEnterRequested -= OnCropEntered;
            _composer.ExportRequested -= OnExportRequested;
            _composer.PreviewExportChanged -= OnPreviewExportChanged;
            
            _eventAggregator.GetEvent<MonitorColorProfileChanged>().Unsubscribe(_colorProfileChangedToken);
        }

        /// <summary>
        /// Detaches from the render manager first so no image-state change can reach a disposed
        /// panorama; the cast to IDisposable throws if the panorama does not implement it.
        /// </summary>
        public void Dispose()
        {
            ((ICommonRenderManager) _renderManager).ImageStateInfoChanged -= OnImageStateInfoChanged;
            ((IDisposable) _composer)?.Dispose();
        }
        
        /// <summary>
        /// Every image-state change, such as a pan or zoom, resends the current view to the
        /// panorama through RaiseUpdateComposer.
        /// </summary>
        private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            RaiseUpdateComposer();
        }

        /// <summary>
        /// Exact equality between the current visible image rect and a frame's render rect; the
        /// storage uses it to drop frames rendered for an earlier view.
        /// </summary>
        public bool IsRenderVisibleRect(IntRect renderRect)
        {
            return (IntRect)((ICommonRenderManager) _renderManager).ImageState.GetVisibleImageRect() == renderRect;
        }

        /// <summary>
        /// Reads the visible image rect from the render manager's image state and asks the same
        /// state for the zoomed size of that rect; for a visible rect at (200, 100) sized 800x600,
        /// the context carries that rect and whatever zoomed size ImageState returns for 800x600.
        /// </summary>
        private ImageContext GetMoveContext()
        {
            var imageRect = ((ICommonRenderManager) _renderManager).ImageState.GetVisibleImageRect();
            
            var imageZoomSize = ((ICommonRenderManager) _renderManager).ImageState.GetZoomImageSize(imageRect.Size);
            
            var visibleRect = new IntRect(imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height);
            var imagePercentSize = new IntSize(imageZoomSize.Width, imageZoomSize.Height);
            var imageContext = new ImageContext(imagePercentSize, visibleRect);

            return imageContext;
        }

        /// <summary>
        /// Public so the storage can push the view right after the canvas size changes, not only on
        /// image-state events.
        /// </summary>
        public void RaiseUpdateComposer()
        {
            var imageContext = GetMoveContext();
            _composer.SetContext(imageContext);
        }

        public void GeneratePanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile)
        {
            _composer.GeneratePanorama(cropAdjustment, imageContext, profile);
        }
        
        public void GeneratePreviewPanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile,
            IntSize previewSize)
        {
            _composer.GeneratePreviewPanorama(cropAdjustment, imageContext, profile, previewSize);
        }

        /// <summary>
        /// Returns the locally held crop description, as opposed to GetFinalCropDescription, which
        /// asks the panorama each time.
        /// </summary>
        public ICropAdjustment GetCurrentCropDescription() => _cropDescription;

        public ICropAdjustment GetFinalCropDescription() => _composer.GetCropDescription();

        private void OnCropEntered(ICommonImageInfo imageInfo, IntRect autoCropRect)
        {
            CropEntered?.Invoke(imageInfo, autoCropRect);
        }

        public void StartSetup()
        {
            _composer.StartSetup();
        }

        public void ResetAlignmentAdjustments()
        {
            _composer.ResetAlignmentAdjustments();
        }

        public void FinishSetup()
        {
            _composer.FinishSetup();
        }

        public void StartFastRender()
        {
            _composer.StartFastRender();
        }

        public void FinishFastRender()
        {
            _composer.FinishFastRender();
        }
        
        public IntSize GetCanvasSize()
        {
            return _composer.GetCanvasSize();
        }

        /// <summary>
        /// Must be called after a canvas size change so the cached CanvasSize matches the panorama
        /// again; otherwise SetCanvas in the storage treats every call as a change.
        /// </summary>
        public void InitCanvasSize()
        {
            CanvasSize = GetCanvasSize();
        }
        
        public void GetCropPreview(IntSize size)
        {
             _composer.GetCropPreview(size);
        }

        public void ChangeProjectionType(WarpTypeEnum type)
        {
             _composer.ChangeProjectionType(type);
        }

        public void SetShiftVector(Offset point)
        {
            _composer.SetShiftVector(point);
        }

        public Offset GetCurrentCenterPointPosition()
        {
            return _composer.GetCurrentCenterPointPosition();
        }
        
        public void SetRotation(float angle)
        {
            _composer.SetRotation(angle);
        }

        public float GetRotation()
        {
            return _composer.GetRotation();
        }

        public void CancelAll()
        {
            _composer.CancelAll();
        }
    }
}
