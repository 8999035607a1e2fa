/*
 * Holds the zoom and pan state of one shown image (scale, position, zoom mode and grid sizes) in a
 * private ImageStateInfo that every calculator model shares. Most public operations follow one
 * pattern: clone a snapshot, change state through ScaleChange and PositionChange, then call
 * RaiseEvents, which compares the snapshot with the current state, fires events only for the
 * values that changed, and always ends with ImageStateInfoChanged. ScaleChange is the central
 * step: it ignores non-positive or unchanged scales, publishes the can-reduce and can-increase
 * flags on the aggregator, then recomputes the grid size and zoom mode and clamps the position.
 * Init rebuilds the info and every model, so Reset and the four-argument UpdateImageState drop all
 * earlier state.
 */
using System;
using System.Threading;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Models.Zoom;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ZoomEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;
using Prism.Events;

namespace Common.Core.Models.Image
{
    public class ImageState : IImageState
    {
        protected readonly IEventAggregator _eventAggregator;
        private ZoomScaleCalculateModel _zoomScaleCalculateModel;
        private ImagesGridCalculateModel _imagesGridCalculateModel;
        private ZoomPositionCalculateModel _zoomPositionCalculateModel;
        private PartImageCalculateModel _partImageCalculateModel;
        private ImageStateInfo _imageStateInfo;
        private ImageResizing _imageResizing;

        /// <summary>
        /// Each read allocates a clone, so snapshots taken for RaiseEvents and values handed to
        /// subscribers cannot change the live state.
        /// </summary>
        public ImageStateInfo ImageStateInfo => (ImageStateInfo) _imageStateInfo.Clone();

        public double MaxZoom { get; private set; }
        public double MinZoom { get; private set; }

        public Action<ImageStateInfo> ForceUpdateImageStateInfo { set; get; }
        #region Events

        public event Action<ImageStateInfo> ImageStateInfoChanged;
        public event Action<Point> PositionChanged;
        public event Action<double> ScaleChanged;
        public event Action<ZoomModeEnum> ZoomModeChanged;
        public event Action<bool> IsCompareVisibleChanged;
        public event Action<Size> ImagesGridSizeChanged;
        public event Action ImageUpdating;
        public event Action ImageUpdated;
        public event Action UserMadeAction;

        public event Action<double> FitToScreenScaleChanged;

        #endregion Events

        /// <summary>
        /// Starts as Error until SetImageLoadState is called.
        /// </summary>
        private ImageLoadState _imageLoadState = ImageLoadState.Error;

        public event Action<ImageLoadState> ImageLoadStateChanged;

        /// <summary>
        /// The scale used for Original mode and by ZoomToPointWithZoomModeChange.
        /// </summary>
        private readonly double _defaultScale = 1d;

        public ImageState()
        {
            // The aggregator carries the can-reduce and can-increase scale events; Init must run
            // before any other member is used.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        public IImageState Reset()
        {
            // Rebuilds all state without raising any event, so subscribers keep the values they
            // last received.
            Init();
            return this;
        }

        public void InitImageState(System.Drawing.Size fullImageSize)
        {
            var oldImageStateInfo = ImageStateInfo;
            _imageStateInfo.ImagePixelSize = fullImageSize;
            // The snapshot is taken before the size is stored. ZoomModeChange raises its own
            // events against a later snapshot, so ImageStateInfoChanged fires twice here.
            ZoomModeChange(GetDefaultZoomMode());
            RaiseEvents(oldImageStateInfo);
        }

        /// <summary>
        /// Shows the given part of the image (in its pixels) as large as the view holds it.
        /// </summary>
        public void SetGoodStartingRoi(Common.ImageProcessing.Primitives.IntRect roi)
        {
            var grid = _imageStateInfo.ParentGridSize;
            // An empty region or an empty grid would give a zero or undefined ratio, so nothing
            // changes.
            if (roi.Width <= 0 || roi.Height <= 0 || grid.IsEmpty)
            {
                return;
            }
            var oldImageStateInfo = ImageStateInfo;
            // Picks the smaller ratio so the whole region fits. For a grid of 800×600 and a region
            // of 400×200 the ratios are 2 and 3, so the scale becomes 2.
            ScaleChange(Math.Min(grid.Width / roi.Width, grid.Height / roi.Height));
            // The position is the region's top-left corner times the scale now stored: (X*2, Y*2)
            // in the example. It is set after ScaleChange's own position clamp, so it is not
            // clamped.
            PositionChange(new Point(roi.X * _imageStateInfo.Scale, roi.Y * _imageStateInfo.Scale));
            RaiseEvents(oldImageStateInfo);
        }

        public void LoadMode(Size parentGridSize, bool isUseDpiScale)
        {
            // The DPI flag is set first so that the grid recalculation in ParentGridSizeChanged
            // uses the new DpiScale.
            _imageStateInfo.SetIsUseDpiScale(isUseDpiScale);
            ParentGridSizeChanged(parentGridSize);
        }

        public void UpdateImageState(System.Drawing.Size fullImageSize, FlipRotateInfo flipRotateInfo)
        {
            // ImageUpdating and ImageUpdated bracket the change, so listeners can tell that the
            // events in between belong to one update.
            RaiseImageUpdating();
            var oldImageStateInfo = ImageStateInfo;
            _imageStateInfo.ImagePixelSize = fullImageSize;
            _imageStateInfo.FlipRotateInfo = flipRotateInfo;
            // Does nothing until a grid size exists, so before the first layout only the size and
            // the flip and rotate info are stored.
            ReCalculateScale();
            RaiseEvents(oldImageStateInfo);
            RaiseImageUpdated();
        }

        public void UpdateImageState(System.Drawing.Size fullImageSize, Size parentGridSize, bool isUseDpiScale,
            FlipRotateInfo flipRotateInfo)
        {
            // Starts from a fresh state. The snapshot is taken first, so the events compare against
            // the state shown until now; Init discards the DPI flag, so it is set again.
            var oldImageStateInfo = ImageStateInfo;
            Init();
            _imageStateInfo.SetIsUseDpiScale(isUseDpiScale);
            _imageStateInfo.ImagePixelSize = fullImageSize;
            _imageStateInfo.FlipRotateInfo = flipRotateInfo;
            _imageStateInfo.ParentGridSize = parentGridSize;
            // Same recalculation sequence as ParentGridSizeChanged, run against the freshly
            // initialised models.
            CalculateFitToScreenScale();
            CalculateMinScale();
            CheckImagesGridSizeChanged(parentGridSize);
            CheckZoomPosition();
            RaiseEvents(oldImageStateInfo);
        }

        public void ZoomScaleToPointChange(double scale, Point newPosition)
        {
            var imageStateInfo = ImageStateInfo;
            // The double overload of ScaleCalculate treats the argument as a scale value relative
            // to the current one; the exact rule is in the model.
            var newScale = _zoomScaleCalculateModel.ScaleCalculate(scale, _imageStateInfo.Scale);
            // Keeps the image pixel under newPosition at that same spot after the scale changes.
            SetZoomScaleAndPosition(newScale, newPosition);
            RaiseEvents(imageStateInfo);
        }

        public void ZoomScaleToPointChange(Int32 scaleDelta, System.Windows.Point newPosition)
        {
            var imageStateInfo = ImageStateInfo;
            // The Int32 overload lets the model treat the argument as a step delta rather than a
            // scale.
            var newScale = _zoomScaleCalculateModel.ScaleCalculate(scaleDelta, _imageStateInfo.Scale);
            SetZoomScaleAndPosition(newScale, newPosition);
            RaiseEvents(imageStateInfo);
        }

        /// <summary>
        /// The grid offset is simply added: a point of (10, 20) with a delta of (5, -5) becomes
        /// (15, 15).
        /// </summary>
        public void ZoomScaleToPointChange(double scale, Point newPosition, Point gridDelta) =>
            ZoomScaleToPointChange(scale, OnGrid(newPosition, gridDelta));

        public void ZoomScaleToPointChange(Int32 scaleDelta, Point newPosition, Point gridDelta) =>
            ZoomScaleToPointChange(scaleDelta, OnGrid(newPosition, gridDelta));

        public void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, Point newPosition, Point gridDelta) =>
            ZoomToPointWithZoomModeChange(zoomMode, OnGrid(newPosition, gridDelta));

        private static Point OnGrid(Point position, Point gridDelta) =>
            new Point(position.X + gridDelta.X, position.Y + gridDelta.Y);

        public void ZoomImageToPoint(Point newZoomPosition)
        {
            var oldImageStateInfo = ImageStateInfo;
            // The pixel is found at the current scale and passed back with that same scale, so
            // only the position can change.
            var mousePositionInPixel = GetImagePointInPixel(newZoomPosition);
            ZoomImageToPoint(newZoomPosition, mousePositionInPixel, _imageStateInfo.Scale);
            RaiseEvents(oldImageStateInfo);
        }

        public void MoveImage(Vector offset, System.Windows.Point currentPosition)
        {
            var oldImageStateInfo = ImageStateInfo;
            // The model's result is stored as returned, without CheckZoomPosition.
            PositionChange(_zoomPositionCalculateModel.MoveImage(offset, currentPosition, _imageStateInfo.Scale));
            RaiseEvents(oldImageStateInfo);
        }

        /// <summary>
        ///     Calculates new grid size and new position when parent container size changed 
        /// </summary>
        /// <param name="size">Parent container size</param>
        public void ParentGridSizeChanged(Size size)
        {
            var imageStateInfo = ImageStateInfo;
            _imageStateInfo.ParentGridSize = size;
            // Order matters. The fit scale is computed first because CalculateMinScale applies it
            // in FitToScreen mode. The grid size depends on the scale that results. The position
            // is clamped last, against the final scale and grid.
            CalculateFitToScreenScale();
            CalculateMinScale();
            CheckImagesGridSizeChanged(size);
            CheckZoomPosition();
            RaiseEvents(imageStateInfo);
        }

        public void DpiChanged(double dpi)
        {
            // Setting the DPI clears the grid size, so the recalculation that follows always
            // stores a grid and rebuilds its DPI-scaled copy, even when the grid itself is
            // unchanged.
            _imageStateInfo.DpiChanged(dpi);
            ParentGridSizeChanged(_imageStateInfo.ParentGridSize);
        }

        public void RaiseUserMadeAction()
        {
            UserMadeAction?.Invoke();
        }

        public void SetIsCompareVisible(bool isVisible)
        {
            // Events fire only on a real change, and this bypasses RaiseEvents because no zoom
            // value is involved.
            if(_imageStateInfo.IsCompareVisibile != isVisible)
            {
                _imageStateInfo.IsCompareVisibile = isVisible;
                RaiseIsCompareVisibleChanged(_imageStateInfo.IsCompareVisibile);
                RaiseImageStateInfoChanged();
            }
        }

        public void SetIsQuickCompareVisible(bool isVisible)
        {
            if (_imageStateInfo.IsQuickCompareVisible != isVisible)
            {
                _imageStateInfo.IsQuickCompareVisible = isVisible;
                // There is no dedicated event for this flag; listeners see it only through
                // ImageStateInfoChanged.
                RaiseImageStateInfoChanged();
            }
        }

        public void ZoomScaleStepChange(bool isIncrease)
        {
            var imageStateInfo = ImageStateInfo;
            if (isIncrease)
            {
                // The step sizes come from the model, and ScaleChange ignores a step that leaves
                // the scale unchanged.
                ScaleChange(_zoomScaleCalculateModel.ScaleIncrease(_imageStateInfo.Scale));
            }
            else
            {
                ScaleChange(_zoomScaleCalculateModel.ScaleReduce(_imageStateInfo.Scale));
            }
            RaiseEvents(imageStateInfo);
        }

        public void ZoomScaleChange(double scale)
        {
            // Zero and negative values throw here, whereas ScaleChange would silently ignore them.
            if (scale <= 0d) throw new ArgumentOutOfRangeException("Zoom scale cannot be less then 0");
            var imageStateInfo = ImageStateInfo;
            ScaleChange(_zoomScaleCalculateModel.ScaleSetValue(scale, _imageStateInfo.Scale));
            RaiseEvents(imageStateInfo);
        }
        /// <summary>
        ///     Changes zoom mode to zoomMode
        ///     And sets new scale and position
        /// </summary>
        /// <param name="zoomMode"></param>
        public void ZoomModeChange(ZoomModeEnum zoomMode)
        {
            var imageStateInfo = ImageStateInfo;
            // The mode is stored before SetDefaultScale reads it. ScaleChange may still switch it
            // through CheckZoomMode: with a fit scale of 1, choosing Original at another scale
            // sets the scale to 1, which equals the fit scale, so the mode becomes FitToScreen
            // again.
            _imageStateInfo.ZoomMode = zoomMode;
            SetDefaultScale();
            // The position returns to the origin even when the mode is neither FitToScreen nor
            // Original and the scale was left alone.
            SetDefaultPosition();
            RaiseEvents(imageStateInfo);
        }

        public void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, System.Windows.Point newPosition)
        {
            var imageStateInfo = ImageStateInfo;
            _imageStateInfo.ZoomMode = zoomMode;
            // If the scale is already 1, SetZoomScaleAndPosition returns at once and the position
            // stays, but the new mode is still stored.
            SetZoomScaleAndPosition(_defaultScale, newPosition);
            RaiseEvents(imageStateInfo);
        }

        public void SetImageLoadState(ImageLoadState imageLoadState)
        {
            var old = _imageLoadState;
            // Stores the value only if nothing changed it since it was read into old; if another
            // thread changed it in between, neither the store nor the event happens. Passing the
            // current value again still raises the event.
            if (Interlocked.CompareExchange(ref _imageLoadState, imageLoadState, old) == old)
            {
                ImageLoadStateChanged?.Invoke(imageLoadState);
            }
        }

        public ImageLoadState GetImageLoadState()
        {
            return _imageLoadState;
        }

        public bool IsCanMoveImage()
        {
            return _zoomPositionCalculateModel.IsCanMoveImage(_imageStateInfo.Scale);
        }

        public ZoomModeEnum GetDefaultZoomMode()
        {
            // Always FitToScreen, so InitImageState always starts fitted.
            return ZoomModeEnum.FitToScreen;
        }

        public System.Drawing.Rectangle GetVisibleImageRect()
        {
            return _partImageCalculateModel.GetVisibleImageRect(_imageStateInfo.Scale, _imageStateInfo.Position);
        }

        public System.Drawing.Point GetImagePointInPixel(Point mousePosition)
        {
            return _partImageCalculateModel.GetImagePointInPixel(_imageStateInfo.Scale, _imageStateInfo.Position,
                mousePosition);
        }

        public Point GetPixelPointFromImagePoint(Point imagePoint)
        {
            
            return _partImageCalculateModel.GetPixelPointFromImagePoint(_imageStateInfo.Scale, _imageStateInfo.Position, imagePoint);
        }

        public Point GetImagePoint(Point mousePosition)
        {
            return _partImageCalculateModel.GetImagePoint(_imageStateInfo.Scale, _imageStateInfo.Position,
                mousePosition);
        }

        public bool IsPixelPointInImage(Point pixelPoint)
        {
            var size = _imageStateInfo.ImagePixelSize;
            // The upper bounds are inclusive: in a 100-pixel-wide image, X = 100 still counts as
            // inside.
            return pixelPoint.X >= 0 && pixelPoint.Y >= 0 && pixelPoint.X <= size.Width && pixelPoint.Y <= size.Height;
        }

        public Point GetGridPointFromPixel(Point pixelPoint, double width, double height)
        {
            // Converted to grid coordinates first, then clamped so a box of width × height stays
            // inside the grid. With a grid 800 wide, a box 100 wide and X = 750, the result is
            // 700. Negative values and boxes wider than the grid give 0.
            var point = GetPixelPointFromImagePoint(pixelPoint);
            var grid = _imageStateInfo.ImagesGridSize;
            if (grid.IsEmpty)
            {
                // Without a grid there is nothing to clamp against, so the point is returned
                // unchanged.
                return point;
            }

            return new Point(Math.Max(0, Math.Min(point.X, grid.Width - width)), Math.Max(0, Math.Min(point.Y, grid.Height - height)));
        }

        public System.Drawing.Size GetImageSize()
        {
           return _imageStateInfo.ImagePixelSize;
        }

        public System.Drawing.Rectangle GetLowImageRect()
        {
            // Uses the same calculation as GetVisibleImageRect.
            return _partImageCalculateModel.GetVisibleImageRect(_imageStateInfo.Scale, _imageStateInfo.Position);
        }

        public Size GetPartImageSize()
        {
            return _partImageCalculateModel.GetPartImageSize(_imageStateInfo.Scale);
        }

        public double GetFitToScreenScale()
        {
            return _zoomScaleCalculateModel.GetFitToScreenScale();
        }

        public System.Drawing.Size GetLowImageSize(System.Drawing.Size imageSize)
        {
            // The grid is in device-independent units; multiplying by DpiScale and rounding gives
            // device pixels, so 800×600 at a DpiScale of 1.5 becomes 1200×900.
            return _imageResizing.GetLowImageSize(imageSize, 
                (int)Math.Round(_imageStateInfo.ImagesGridSize.Width * _imageStateInfo.DpiScale),
                (int)Math.Round(_imageStateInfo.ImagesGridSize.Height * _imageStateInfo.DpiScale));
        }

        public System.Drawing.Size GetZoomImageSize(System.Drawing.Size imageSize)
        {
            // In WPF, default(Size) is 0×0 while Size.Empty has negative-infinite sides, so both
            // are checked before falling back to the fit-to-screen size.
            return _imageStateInfo.ImagesGridSize == default || _imageStateInfo.ImagesGridSize == Size.Empty
                ? _imageResizing.GetFitToScreenImageSize(imageSize)
                : _imageResizing.GetMaxPossibleImageSize(imageSize, (int)Math.Round(_imageStateInfo.ImagesGridSize.Width * _imageStateInfo.DpiScale),
                    (int)Math.Round(_imageStateInfo.ImagesGridSize.Height * _imageStateInfo.DpiScale));
        }

        public System.Drawing.Size GetZoomImageSize()
        {
            var visibleImageRect = GetVisibleImageRect();
            return GetZoomImageSize(visibleImageRect.Size);
        }

        public System.Drawing.Size GetFitToScreenImageSize(System.Drawing.Size imageSize)
        {
            return _imageResizing.GetFitToScreenImageSize(imageSize);
        }

        private void Init()
        {
            // The info is created first and handed to the position, part and grid models, which
            // then read the live state. Init is the only place that replaces it, so the models
            // never point at a stale object. MaxZoom and MinZoom are captured once per Init.
            _imageStateInfo = new ImageStateInfo();
            _zoomScaleCalculateModel = new ZoomScaleCalculateModel();
            _zoomPositionCalculateModel = new ZoomPositionCalculateModel(_imageStateInfo);
            _partImageCalculateModel = new PartImageCalculateModel(_imageStateInfo);
            _imagesGridCalculateModel = new ImagesGridCalculateModel(_imageStateInfo);
            _imageResizing = new ImageResizing();
            MaxZoom = _zoomScaleCalculateModel.GetMaxScale();
            MinZoom = _zoomScaleCalculateModel.GetMinScale();
        }

        private void CheckImagesGridSizeChanged(Size size)
        {
            // An unchanged grid is not stored again; a new one goes through SetImagesGridSize,
            // which also rebuilds the DPI-scaled copy.
            var newImageGridSize = _imagesGridCalculateModel.CalculateImageGrid(size, _imageStateInfo.Scale);
            if (_imageStateInfo.ImagesGridSize == newImageGridSize)
            {
                return;
            }
            _imageStateInfo.SetImagesGridSize(newImageGridSize);
        }

        private void ScaleChange(double newScale)
        {
            // Both early returns happen before the flags are published, so the can-reduce and
            // can-increase events go out only on a real change.
            if (newScale <= 0)
            {
                return;
            }
            if (newScale == _imageStateInfo.Scale)
            {
                return;
            }
            // The limits are inclusive. If the minimum were 0.1, a scale of exactly 0.1 would
            // publish can-reduce as false.
            if (newScale <= _zoomScaleCalculateModel.GetMinScale())
            {
                RaiseIsCanReduceScaleEvent(false);
            }
            else
            {
                RaiseIsCanReduceScaleEvent(true);
            }
            if (newScale >= _zoomScaleCalculateModel.GetMaxScale())
            {
                RaiseIsCanIncreaseScaleEvent(false);
            }
            else
            {
                RaiseIsCanIncreaseScaleEvent(true);
            }
            // The scale is stored before the grid, mode and position checks because all three read
            // it from the shared info.
            _imageStateInfo.Scale = newScale;
            CheckImagesGridSizeChanged(_imageStateInfo.ParentGridSize);
            CheckZoomMode();
            CheckZoomPosition();
        }

        private void PositionChange(System.Windows.Point newPosition)
        {
            _imageStateInfo.Position = newPosition;
        }


        /// <summary>
        ///     Checks whether zoom mode should be changed or default
        /// </summary>
        /// <returns>
        ///     Returns true if should default
        ///     Returns false if should change
        /// </returns>
        private bool CheckZoomMode()
        {
            // Compares the scale with the fit scale using exact double equality. FitToScreen turns
            // into Original on any difference, Original turns into FitToScreen only on an exact
            // match, and other modes are left as they are.
            switch (_imageStateInfo.ZoomMode)
            {
                case ZoomModeEnum.FitToScreen:
                    if (_imageStateInfo.Scale != _zoomScaleCalculateModel.GetFitToScreenScale())
                    {
                        _imageStateInfo.ZoomMode = ZoomModeEnum.Original;
                        return false;
                    }
                    break;

                case ZoomModeEnum.Original:
                    if (_imageStateInfo.Scale == _zoomScaleCalculateModel.GetFitToScreenScale())
                    {
                        _imageStateInfo.ZoomMode = ZoomModeEnum.FitToScreen;
                        return false;
                    }
                    break;

                default:
                    return true;
            }
            return true;
        }

        private void SetDefaultScale()
        {
            // proportional size
            switch (_imageStateInfo.ZoomMode)
            {
                case ZoomModeEnum.FitToScreen:
                    ScaleChange(_zoomScaleCalculateModel.GetFitToScreenScale());
                    break;

                case ZoomModeEnum.Original:
                    ScaleChange(_defaultScale);
                    break;
            }
        }

        private void SetDefaultPosition()
        {
            PositionChange(new System.Windows.Point(0, 0));
        }

        private void CalculateMinScale()
        {
            // FitToScreen always snaps to the fit scale, while Original is only raised to the
            // minimum. With a minimum of 0.25, a scale of 0.2 becomes 0.25 and a scale of 0.5
            // stays.
            var minScale = _zoomScaleCalculateModel.CalculateMinScale();
            switch (_imageStateInfo.ZoomMode)
            {
                case ZoomModeEnum.FitToScreen:
                    ScaleChange(_zoomScaleCalculateModel.GetFitToScreenScale());
                    break;

                case ZoomModeEnum.Original:
                    if (_imageStateInfo.Scale < minScale)
                    {
                        ScaleChange(minScale);
                    }
                    break;
            }
        }

        private void CalculateFitToScreenScale()
        {
            // The fit scale is computed from the image's pixel size and the grid size the parent
            // allows. FitToScreenScaleChanged is raised on every call, even when the value is
            // unchanged.
            var fitToScreenScale = _zoomScaleCalculateModel.GetFitToScreenScale(
                _imageStateInfo.ImagePixelSize,
                _imagesGridCalculateModel.GetFitToScreenGridSize(_imageStateInfo.ParentGridSize));
            RaiseFitToScreenScaleChanged(fitToScreenScale);
        }

        private void CheckZoomPosition()
        {
            // Lets the model pull the current position back within the bounds allowed at the
            // current scale.
            PositionChange(_zoomPositionCalculateModel.CheckPositionImage(_imageStateInfo.Position, _imageStateInfo.Scale));
        }

        private void SetZoomScaleAndPosition(double newScale, Point scaleToPoint)
        {
            // An unchanged scale leaves the position alone too, so zooming at the limit does not
            // pan.
            if (newScale == _imageStateInfo.Scale)
            {
                return;
            }
            // The pixel must be captured before ScaleChange, because afterwards the conversion
            // would use the new scale and return a different pixel.
            var mousePositionInPixel = GetImagePointInPixel(scaleToPoint);
            ScaleChange(newScale);
            ZoomImageToPoint(scaleToPoint, mousePositionInPixel, newScale);
        }

        private void ZoomImageToPoint(Point scaleToPoint, System.Drawing.Point mousePositionInPixel, double scale)
        {
            PositionChange(_zoomPositionCalculateModel
                .ZoomImageToPoint(scale, mousePositionInPixel, scaleToPoint));
        }

        private void ReCalculateScale()
        {
            // Before the first layout there is no grid to fit into, so nothing is recalculated.
            if (_imageStateInfo.ImagesGridSize == Size.Empty)
            {
                return;
            }
            CalculateFitToScreenScale();
            CalculateMinScale();
            CheckImagesGridSizeChanged(_imageStateInfo.ParentGridSize);
            CheckZoomPosition();
        }

        public Common.ImageProcessing.Primitives.IntPoint GetFlipRotatePixel(Common.ImageProcessing.Primitives.IntPoint pixel)
        {
            var size = _imageStateInfo.ImagePixelSize;
            var info = _imageStateInfo.FlipRotateInfo;
            if (info == null || size.Width <= 0 || size.Height <= 0)
            {
                return pixel;
            }

            // The shown size is the stored one turned by the angle; the point goes back through
            // the orientation in 0..1 units.
            var point = FlipRotateHelper.InvertFlipRotateTransformPoint(
                new Point((pixel.X + 0.5) / size.Width, (pixel.Y + 0.5) / size.Height), info);
            // The pixel's centre (+0.5) is normalised to 0..1 and sent back through the flip and
            // rotation. An odd numeric Angle counts as a quarter turn and swaps the sides: a
            // 400×300 image gives width 300 and height 400.
            var isTurned = (int)info.Angle % 2 == 1;
            var width = isTurned ? size.Height : size.Width;
            var height = isTurned ? size.Width : size.Height;
            // The clamp to width - 1 and height - 1 stops a coordinate of exactly 1.0 from
            // indexing one past the edge.
            return new Common.ImageProcessing.Primitives.IntPoint(
                Math.Min((int)(point.X * width), width - 1), Math.Min((int)(point.Y * height), height - 1));
        }

        #region Raisers

        private void RaiseEvents(ImageStateInfo oldImageStateInfo)
        {
            // Events fire in a fixed order (grid, mode, scale, position), each only on a change,
            // and ImageStateInfoChanged always fires last.
            if (oldImageStateInfo.ImagesGridSize != _imageStateInfo.ImagesGridSize)
            {
                RaiseImagesGridSizeChanged(_imageStateInfo.ImagesGridSize);
            }
            if (oldImageStateInfo.ZoomMode != _imageStateInfo.ZoomMode)
            {
                RaiseZoomModeChanged(_imageStateInfo.ZoomMode);
            }
            if (oldImageStateInfo.Scale != _imageStateInfo.Scale)
            {
                RaiseScaleChanged(_imageStateInfo.Scale);
            }
            if (oldImageStateInfo.Position != _imageStateInfo.Position)
            {
                RaisePositionChanged(_imageStateInfo.Position);
            }
            RaiseImageStateInfoChanged();
        }

        private void RaisePositionChanged(System.Windows.Point position)
        {
            PositionChanged?.Invoke(position);
        }

        private void RaiseScaleChanged(double scale)
        {
            ScaleChanged?.Invoke(scale);
        }

        private void RaiseFitToScreenScaleChanged(double scale)
        {
            FitToScreenScaleChanged?.Invoke(scale);
        }

        private void RaiseIsCompareVisibleChanged(bool isCompareVisible)
        {
            IsCompareVisibleChanged?.Invoke(isCompareVisible);
        }

        private void RaiseZoomModeChanged(ZoomModeEnum zoomMode)
        {
           ZoomModeChanged?.Invoke(zoomMode);
        }

        private void RaiseImagesGridSizeChanged(Size size)
        {
            ImagesGridSizeChanged?.Invoke(size);
        }

        private void RaiseImageStateInfoChanged()
        {
           // Each subscriber receives a new clone, so it cannot change the internal state.
           ImageStateInfoChanged?.Invoke(ImageStateInfo);
        }

        private void RaiseImageUpdating()
        {
            ImageUpdating?.Invoke();
        }

        private void RaiseImageUpdated()
        {
            ImageUpdated?.Invoke();
        }

        private void RaiseIsCanReduceScaleEvent(bool isCanReduce)
        {
            // Published through the shared Prism aggregator, so any subscriber in the application
            // receives it, not only this instance's listeners.
            _eventAggregator.GetEvent<IsCanReduceScaleChangedEvent>().Publish(isCanReduce);
        }

        private void RaiseIsCanIncreaseScaleEvent(bool isCanReduce)
        {
            _eventAggregator.GetEvent<IsCanIncreaseScaleChangedEvent>().Publish(isCanReduce);
        }

        #endregion Raisers
    }
}
