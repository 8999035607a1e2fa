using System;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// How a document's image is shown: zoom, position, grid size and load state.
    /// </summary>
    public interface IImageState
    {
        ImageStateInfo ImageStateInfo { get; }

        double MaxZoom { get; }

        double MinZoom { get; }

        Action<ImageStateInfo> ForceUpdateImageStateInfo { get; set; }

        event Action<ImageStateInfo> ImageStateInfoChanged;

        event Action<Point> PositionChanged;

        event Action<double> ScaleChanged;

        event Action<ZoomModeEnum> ZoomModeChanged;

        event Action<bool> IsCompareVisibleChanged;

        event Action<Size> ImagesGridSizeChanged;

        event Action ImageUpdating;

        event Action ImageUpdated;

        event Action<double> FitToScreenScaleChanged;

        event Action<ImageLoadState> ImageLoadStateChanged;

        IImageState Reset();

        void InitImageState(System.Drawing.Size fullImageSize);

        void SetGoodStartingRoi(Common.ImageProcessing.Primitives.IntRect roi);

        void LoadMode(Size parentGridSize, bool isUseDpiScale);

        void UpdateImageState(System.Drawing.Size fullImageSize, FlipRotateInfo flipRotateInfo);

        void UpdateImageState(System.Drawing.Size fullImageSize, Size parentGridSize, bool isUseDpiScale, FlipRotateInfo flipRotateInfo);

        void ZoomScaleToPointChange(double scale, Point newPosition);

        void ZoomScaleToPointChange(Int32 scaleDelta, System.Windows.Point newPosition);

        /// <summary>
        /// The same, for a point of a view whose images grid is moved by gridDelta.
        /// </summary>
        void ZoomScaleToPointChange(double scale, Point newPosition, Point gridDelta);

        void ZoomScaleToPointChange(Int32 scaleDelta, Point newPosition, Point gridDelta);

        void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, Point newPosition, Point gridDelta);

        void ZoomImageToPoint(Point newZoomPosition);

        void MoveImage(Vector offset, System.Windows.Point currentPosition);

        void ParentGridSizeChanged(Size size);

        void DpiChanged(double dpi);

        void SetIsCompareVisible(bool isVisible);

        void SetIsQuickCompareVisible(bool isVisible);

        /// <summary>
        /// Tells that the user changed the view himself (a zoom picked in the menu).
        /// </summary>
        void RaiseUserMadeAction();

        void ZoomScaleStepChange(bool isIncrease);

        void ZoomScaleChange(double scale);

        void ZoomModeChange(ZoomModeEnum zoomMode);

        void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, System.Windows.Point newPosition);

        void SetImageLoadState(ImageLoadState imageLoadState);

        ImageLoadState GetImageLoadState();

        bool IsCanMoveImage();

        ZoomModeEnum GetDefaultZoomMode();

        System.Drawing.Rectangle GetVisibleImageRect();

        System.Drawing.Point GetImagePointInPixel(Point mousePosition);

        Point GetPixelPointFromImagePoint(Point imagePoint);

        Point GetImagePoint(Point mousePosition);

        /// <summary>
        /// Whether the image pixel lies in the image.
        /// </summary>
        bool IsPixelPointInImage(Point pixelPoint);

        /// <summary>
        /// The point on the images grid that shows the image pixel, moved so that a box of the given
        /// size placed there stays inside the grid.
        /// </summary>
        Point GetGridPointFromPixel(Point pixelPoint, double width, double height);

        System.Drawing.Size GetImageSize();

        System.Drawing.Rectangle GetLowImageRect();

        Size GetPartImageSize();

        double GetFitToScreenScale();

        System.Drawing.Size GetLowImageSize(System.Drawing.Size imageSize);

        System.Drawing.Size GetZoomImageSize(System.Drawing.Size imageSize);

        System.Drawing.Size GetZoomImageSize();

        System.Drawing.Size GetFitToScreenImageSize(System.Drawing.Size imageSize);

        /// <summary>
        /// The pixel of the image as it is stored, for a pixel of the image as it is shown turned
        /// and mirrored.
        /// </summary>
        Common.ImageProcessing.Primitives.IntPoint GetFlipRotatePixel(Common.ImageProcessing.Primitives.IntPoint pixel);
    }
}
