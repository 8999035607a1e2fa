using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.DAM.Gallery.VIewModels
{
    /// <summary>
    /// Lays a web page's photos out in justified rows: each photo keeps its aspect ratio, a full row
    /// is scaled to fill the page's width exactly and the last row keeps the target height. A
    /// scheduled recalculation waits for the delay, so several quick changes lead to one layout.
    /// </summary>
    public class WebPageSizesViewModel
    {
        public const double DefaultAvailableWidth = 960;
        public const double DefaultRowHeight = 200;
        public const double DefaultSpacing = 8;

        private readonly TimeSpan _recalculationDelay;
        private readonly Func<List<WebPagesImageViewModel>> _getImages;
        private readonly Timer _recalculationTimer;

        public event Action<List<WebPagesImageViewModel>, List<WebPageImagesRowViewModel>> SizesRecalculated;

        public WebPageSizesViewModel(TimeSpan recalculationDelay, Func<List<WebPagesImageViewModel>> getImages, IDispatcher dispatcher)
        {
            _recalculationDelay = recalculationDelay;
            _getImages = getImages;
            // The layout runs on the timer's thread; the listener moves its results to the UI.
            _recalculationTimer = new Timer(_ => RecalculateSizes(), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary> The page's width that a row fills. </summary>
        public double AvailableWidth { get; set; } = DefaultAvailableWidth;

        public double RowHeight { get; set; } = DefaultRowHeight;

        public double Spacing { get; set; } = DefaultSpacing;

        /// <summary> Restarts the delay; the layout runs once it passes with no further call. </summary>
        public void ScheduleSizesRecalculation()
        {
            _recalculationTimer.Change(_recalculationDelay, Timeout.InfiniteTimeSpan);
        }

        public void RecalculateSizes()
        {
            List<WebPagesImageViewModel> images = _getImages() ?? new List<WebPagesImageViewModel>();
            var rows = new List<WebPageImagesRowViewModel>();
            var rowImages = new List<WebPagesImageViewModel>();
            double verticalOffset = 0;

            foreach (WebPagesImageViewModel image in images)
            {
                rowImages.Add(image);
                double widthAtRowHeight = rowImages.Sum(x => x.AspectRatio * RowHeight) + Spacing * (rowImages.Count - 1);
                if (widthAtRowHeight >= AvailableWidth)
                {
                    // The full row is scaled down to the page's width; the spacing stays fixed.
                    double spacings = Spacing * (rowImages.Count - 1);
                    double height = RowHeight * (AvailableWidth - spacings) / (widthAtRowHeight - spacings);
                    rows.Add(CreateRow(rowImages, height, verticalOffset));
                    verticalOffset += height + Spacing;
                    rowImages = new List<WebPagesImageViewModel>();
                }
            }

            if (rowImages.Count > 0)
                rows.Add(CreateRow(rowImages, RowHeight, verticalOffset));

            SizesRecalculated?.Invoke(images, rows);
        }

        private WebPageImagesRowViewModel CreateRow(List<WebPagesImageViewModel> images, double height, double verticalOffset)
        {
            double horizontalOffset = 0;
            foreach (WebPagesImageViewModel image in images)
            {
                image.PreviewHeight = height;
                image.PreviewWidth = image.AspectRatio * height;
                image.HorizontalOffset = horizontalOffset;
                horizontalOffset += image.PreviewWidth + Spacing;
            }

            return new WebPageImagesRowViewModel(height, verticalOffset, images);
        }
    }
}
