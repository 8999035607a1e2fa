using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Core.Processing.RenderSettings;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Managers
{
    /// <summary>
    /// The render of the document on screen. It keeps the last images its processings rendered:
    /// the whole image fitted to the screen and the visible part at the zoom, each as edited and as
    /// it was, and hands every new one to the image view through its events and render hooks. It
    /// owns the one image state that every document shows through: when the zoom, position or
    /// view size changes it renders the visible part again, and when the comparison is shown it
    /// renders the image as it was. It owns the image storage over that state too, whose image
    /// info (empty until then) InitRender fills for the image opened, until a document hands in
    /// its own storage.
    /// </summary>
    public class RenderManager : IRenderManager
    {
        private readonly object _sync = new object();
        private readonly IUIController _uiController;
        private readonly ImageState _imageState;
        private readonly LayersSettingsHelper _settingsHelper = new LayersSettingsHelper();

        private IProcessingManager _processingManager;
        private CancellationToken _cancellationToken;
        private (ImageVary Image, long RenderID) _imageOriginal;
        private (ImageVary Image, long RenderID) _imageCurrent;
        private (ImageVary Image, long RenderID) _imageOriginalZoom;
        private (ImageVary Image, long RenderID) _imageCurrentZoom;
        private (ImageVary Image, long RenderID) _imageCurrentPartZoom;
        private HistogramImages _histogramImages;
        private ImageStateInfo _renderedStateInfo;

        public event Action<ImageVary> ImageOriginalChanged;
        public event Action<ImageVary> ImageCurrentChanged;
        public event Action<ImageVary> ImageOriginalZoomChanged;
        public event Action<ImageVary> ImageCurrentZoomChanged;
        public event Action<ImageVary> ImageCurrentPartZoomChanged;
        public event Action<HistogramImages> HistogramImagesChanged;
        public event Action<Point> PositionChanged;
        public event Action<double> ScaleChanged;
        public event Action<double> FitToScreenScaleChanged;
        public event Action<ZoomModeEnum> ZoomModeChanged;
        public event Action<bool> IsCompareVisibleChanged;
        public event Action<Size> ImagesGridSizeChanged;
        public event Action<ImageStateInfo> ImageStateInfoChanged;
        public event Action ImageUpdating;
        public event Action ImageUpdated;
        public event Action<string, string> StartLoadingImage;

        public bool IsRenderGLView { get; private set; }

        public string LoadingImageFilePath { get; private set; }

        public void SetStartLoadingImage(string imageGuid, string imageFilePath)
        {
            LoadingImageFilePath = imageFilePath;
            StartLoadingImage?.Invoke(imageGuid, imageFilePath);
        }

        public void RenderStarted() => ImageUpdating?.Invoke();

        public void RenderFinished() => ImageUpdated?.Invoke();

        public void InitRender(Common.ImageProcessing.Primitives.IntSize fullImageSize)
        {
            ImageStorage.ImageInfo = new ImageInfo { ImageSize = fullImageSize, CurrentImageSize = fullImageSize };
            _imageState.InitImageState(fullImageSize);
        }

        public void SetRenderGLView(bool isGLView) => IsRenderGLView = isGLView;

        public RenderManager(IUIController uiController)
        {
            _uiController = uiController;
            _imageState = new ImageState();
            ImageStorage = new ImageStorage { ImageState = _imageState, ImageInfo = new ImageInfo() };
            _imageState.PositionChanged += position => PositionChanged?.Invoke(position);
            _imageState.ScaleChanged += scale => ScaleChanged?.Invoke(scale);
            _imageState.FitToScreenScaleChanged += scale => FitToScreenScaleChanged?.Invoke(scale);
            _imageState.ZoomModeChanged += zoomMode => ZoomModeChanged?.Invoke(zoomMode);
            _imageState.ImagesGridSizeChanged += size => ImagesGridSizeChanged?.Invoke(size);
            _imageState.ImageUpdating += () => ImageUpdating?.Invoke();
            _imageState.ImageUpdated += () => ImageUpdated?.Invoke();
            _imageState.IsCompareVisibleChanged += OnIsCompareVisibleChanged;
            _imageState.ImageStateInfoChanged += OnImageStateInfoChanged;
            _imageState.ImageLoadStateChanged += state => _uiController?.RaiseImageLoadStateChanged(state);
        }

        /// <summary>
        /// The image view draws each new image through these; what they return is what the
        /// RenderImage methods return.
        /// </summary>
        public Func<ImageVary, long, long?> RenderImageOriginalChanged { get; set; }

        public Func<ImageVary, long, long?> RenderImageCurrentChanged { get; set; }

        public Func<ImageVary, long, long?> RenderImageOriginalZoomChanged { get; set; }

        public Func<ImageVary, long, long?> RenderImageCurrentZoomChanged { get; set; }

        public Func<ImageVary, long, long?> RenderImageCurrentPartZoomChanged { get; set; }

        public IImageStorage ImageStorage { get; private set; }

        public IImageState ImageState => _imageState;

        public MoveManager MoveManager { get; private set; }

        public IFlipRotateImageService FlipRotateImageService { get; private set; }

        /// <summary>
        /// The renders of the document's processings are shown from now on, those of the document
        /// shown before no longer.
        /// </summary>
        public void SetupRender(IImageStorage imageStorage, IProcessingManager processingManager, IFlipRotateImageService flipRotateImageService,
            CancellationToken cancellationToken)
        {
            lock (_sync)
            {
                DetachProcessingManager();
                ImageStorage = imageStorage;
                FlipRotateImageService = flipRotateImageService;
                _cancellationToken = cancellationToken;
                _processingManager = processingManager;
                _renderedStateInfo = _imageState.ImageStateInfo;
                MoveManager = new MoveManager(processingManager, _imageState);
                processingManager.RenderFinished += OnRenderFinished;
            }
        }

        public CancellationToken GetCancellationToken() => _cancellationToken;

        public ImageVary GetImageOriginal() => _imageOriginal.Image;

        public ImageVary GetImageCurrent() => _imageCurrent.Image;

        public ImageVary GetImageOriginalZoom() => _imageOriginalZoom.Image;

        public ImageVary GetImageCurrentZoom() => _imageCurrentZoom.Image;

        public HistogramImages GetHistogramImages() => _histogramImages;

        /// <summary>
        /// The view is emptied, and renders still on their way for the document shown until now
        /// are no longer shown.
        /// </summary>
        public void ClearRender()
        {
            lock (_sync)
            {
                DetachProcessingManager();
                _imageOriginal = default;
                _imageCurrent = default;
                _imageOriginalZoom = default;
                _imageCurrentZoom = default;
                _imageCurrentPartZoom = default;
                _histogramImages = null;
            }

            RaiseClearView();
        }

        /// <summary>
        /// Raised with true when the presets' preview is to be shown in place of the image, and
        /// with false when the image is to be shown again.
        /// </summary>
        public event Action<bool> PreviewVisibilityChanged;

        public bool IsPreviewVisible { get; private set; }

        public void ShowPreview() => SetPreviewVisible(true);

        public void HidePreview() => SetPreviewVisible(false);

        private void SetPreviewVisible(bool isVisible)
        {
            if (IsPreviewVisible != isVisible)
            {
                IsPreviewVisible = isVisible;
                PreviewVisibilityChanged?.Invoke(isVisible);
            }
        }

        public void RaiseClearView()
        {
            ImageOriginalChanged?.Invoke(null);
            ImageCurrentChanged?.Invoke(null);
            ImageOriginalZoomChanged?.Invoke(null);
            ImageCurrentZoomChanged?.Invoke(null);
            ImageCurrentPartZoomChanged?.Invoke(null);
        }

        /// <summary>
        /// Draws the image held through the view's hook again; no value without an image or hook.
        /// </summary>
        public long? RenderImageOriginal() => Draw(RenderImageOriginalChanged, _imageOriginal);

        public long? RenderImageCurrent() => Draw(RenderImageCurrentChanged, _imageCurrent);

        public long? RenderImageCurrentZoom() => Draw(RenderImageCurrentZoomChanged, _imageCurrentZoom);

        public long? RenderImageOriginalZoom() => Draw(RenderImageOriginalZoomChanged, _imageOriginalZoom);

        /// <summary>
        /// The histograms come with the renders that ask for them. The engine's histogram drawing
        /// (MiplModels/HistogramWrapper) is not in the engine stand-in, so a bitmap handed in here
        /// gives none.
        /// </summary>
        public void GenerateHistogram(BitmapSource bitmapImage)
        {
        }

        /// <summary>
        /// The image storage already holds the new orientation and size. The whole image and the
        /// visible part are rendered again turned that way.
        /// </summary>
        public void SetImageOrientation(FlipRotateInfo flipRotateInfo)
        {
            var processingManager = _processingManager;
            if (processingManager == null)
            {
                return;
            }

            var renderOriginal = _imageState.ImageStateInfo.IsCompareVisibile ? ProcessingRenderEnum.RenderOriginal : ProcessingRenderEnum.NoSpecialFlag;
            processingManager.AddRenderOperationFitToScreenAsync(_settingsHelper.CreateRenderSettingForFitToScreen(_imageState,
                ProcessingRenderEnum.Zoom | renderOriginal, _imageState.GetImageSize(), true));
            RenderZoom(processingManager);
        }

        public void UpdateImageStateInfo()
        {
            ImageStateInfoChanged?.Invoke(_imageState.ImageStateInfo);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                DetachProcessingManager();
            }
        }

        private void DetachProcessingManager()
        {
            if (_processingManager != null)
            {
                _processingManager.RenderFinished -= OnRenderFinished;
            }

            _processingManager = null;
        }

        /// <summary>
        /// The whole image comes from the fit-to-screen processing, with the image as it was when
        /// asked for, and the histograms. The visible part comes from the zoom, low, clone-and-stamp
        /// and erase processings; a render of only the part under a brush, or of the visible part
        /// fitted to the screen, changes only the part shown.
        /// </summary>
        private void OnRenderFinished(IRenderResult result)
        {
            if (result == null || _cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var isPart = (result.ProcessingRender & (ProcessingRenderEnum.PartForBrush | ProcessingRenderEnum.VisibleFitToScreen)) != 0;
            switch (result.ProcessingType)
            {
                case ProcessingTypeEnum.FitToScreen when !isPart:
                    Show(result.ImageOriginal, result.RenderID, ref _imageOriginal, ImageOriginalChanged, RenderImageOriginalChanged);
                    Show(result.ImageCurrent, result.RenderID, ref _imageCurrent, ImageCurrentChanged, RenderImageCurrentChanged);
                    if (result.HistogramImages != null)
                    {
                        _histogramImages = result.HistogramImages;
                        HistogramImagesChanged?.Invoke(result.HistogramImages);
                    }

                    break;
                case ProcessingTypeEnum.Zoom when !isPart:
                case ProcessingTypeEnum.Low:
                case ProcessingTypeEnum.CloneAndStamp:
                case ProcessingTypeEnum.Erase:
                    Show(result.ImageOriginal, result.RenderID, ref _imageOriginalZoom, ImageOriginalZoomChanged, RenderImageOriginalZoomChanged);
                    Show(result.ImageCurrent, result.RenderID, ref _imageCurrentZoom, ImageCurrentZoomChanged, RenderImageCurrentZoomChanged);
                    Show(result.ImageCurrent, result.RenderID, ref _imageCurrentPartZoom, ImageCurrentPartZoomChanged, RenderImageCurrentPartZoomChanged);
                    break;
                case ProcessingTypeEnum.FitToScreen:
                case ProcessingTypeEnum.Zoom:
                    Show(result.ImageCurrent, result.RenderID, ref _imageCurrentPartZoom, ImageCurrentPartZoomChanged, RenderImageCurrentPartZoomChanged);
                    break;
            }
        }

        private void Show(ImageVary image, long renderID, ref (ImageVary Image, long RenderID) held, Action<ImageVary> changed,
            Func<ImageVary, long, long?> draw)
        {
            if (image == null)
            {
                return;
            }

            lock (_sync)
            {
                held = (image, renderID);
            }

            changed?.Invoke(image);
            draw?.Invoke(image, renderID);
        }

        private static long? Draw(Func<ImageVary, long, long?> draw, (ImageVary Image, long RenderID) held)
        {
            return held.Image == null ? null : draw?.Invoke(held.Image, held.RenderID);
        }

        /// <summary>
        /// A new zoom, position, view size or image size shows another part of the image, which is
        /// rendered again.
        /// </summary>
        private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            ImageStateInfoChanged?.Invoke(imageStateInfo);

            IProcessingManager processingManager;
            lock (_sync)
            {
                var rendered = _renderedStateInfo;
                processingManager = _processingManager;
                if (processingManager == null || (rendered != null && rendered.Scale == imageStateInfo.Scale && rendered.Position == imageStateInfo.Position
                                                  && rendered.ImagesGridSize == imageStateInfo.ImagesGridSize && rendered.ImagePixelSize == imageStateInfo.ImagePixelSize))
                {
                    return;
                }

                _renderedStateInfo = imageStateInfo;
            }

            RenderZoom(processingManager);
        }

        private void OnIsCompareVisibleChanged(bool isVisible)
        {
            IsCompareVisibleChanged?.Invoke(isVisible);
            var processingManager = _processingManager;
            if (isVisible && processingManager != null)
            {
                processingManager.AddRenderOperationFitToScreenAsync(_settingsHelper.CreateRenderSettingForFitToScreen(_imageState,
                    ProcessingRenderEnum.Zoom | ProcessingRenderEnum.RenderOriginal, _imageState.GetImageSize(), true));
            }
        }

        private void RenderZoom(IProcessingManager processingManager)
        {
            if (_settingsHelper.IsCanProcessingZoom(_imageState))
            {
                processingManager.AddRenderOperationZoomAsync(_settingsHelper.CreateRenderSettingForZoom(_imageState, true));
            }
        }
    }
}
