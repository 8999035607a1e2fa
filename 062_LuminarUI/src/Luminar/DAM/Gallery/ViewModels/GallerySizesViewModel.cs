/*
 * Lays out image thumbnails as rows for the gallery grid and as a one-per-row horizontal stripe,
 * using the images' aspect ratios, and raises SizesRecalculated with the rows and any pending
 * add/delete change. The width, stripe width, preferred height and cells-per-row setters mark the
 * gallery or stripe as needing an update. A first non-zero width is laid out at once; later
 * changes are batched through a dispatcher timer whose tick runs one recalculation. The overload
 * that takes an update mode lays out immediately and carries its add/delete lists into that event
 * only. Each recalculation fetches the sorted images through the supplied delegate and writes each
 * image's gallery and stripe sizes and offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Common.Infrastructure.ApplicationEnvironment;
using Common.MVVM;
using Luminar.DAM.Gallery.DataModels;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.VIewModels;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Enums;
using Luminar.UI.ViewModels.BottomPanel;
using Unity;

namespace Luminar.DAM.Gallery.ViewModels
{
    public class GallerySizesViewModel : ObservableItem
    {
        /// <summary>
        /// Row height used when the gallery has no usable width, and for every stripe row.
        /// </summary>
        private const double DefaultItemHeight = 200;
        /// <summary>
        /// Batching window: changes arriving within it are laid out once.
        /// </summary>
        private static readonly TimeSpan DefaultTileRecalculationDelay = TimeSpan.FromMilliseconds(100);

        private readonly TilePanelCalculator _tileCalculator;
        private readonly DispatcherTimer _updateTimer;
        /// <summary>
        /// Called on every recalculation, so the layout always follows the caller's current order.
        /// </summary>
        private readonly Func<List<GalleryImageViewModel>> _getSortedImages;
        private readonly IDispatcher _uiDispatcher;

        private double _galleryWidth;
        private double _galleryHeight;
        /// <summary>
        /// Used only by the GalleryWidth setter, to tell a first usable width from a later resize.
        /// </summary>
        private double _previousGalleryWidth;

        private double _stripeWidth;
        private double _previousStripeWidth;

        /// <summary>
        /// Fallback row height, used when _cellsInRowCount is 0 or no gallery width is set yet.
        /// </summary>
        private int _preferredItemHeight;

        /// <summary>
        /// Cleared only after a layout with a positive width has used them, so a request made at
        /// zero width waits for the first width.
        /// </summary>
        private bool _needUpdateGallery;
        private bool _needUpdateStripe;

        private double _extentHeight;

        public event Action<SizesRecalculatedArgs> SizesRecalculated;

        // The change to the image collection that the next layout carries; a layout alone (the
        // gallery resized) carries Snapshot with nothing to add.
        private ImagesUpdateModeEnum _updateMode = ImagesUpdateModeEnum.Snapshot;
        /// <summary>
        /// Handed to the next SizesRecalculated event, then reset to null.
        /// </summary>
        private List<(GalleryImageViewModel model, int index)> _addImages;
        private List<(GalleryImageViewModel model, int index)> _deleteImages;

        /// <summary>
        /// The bottom of the last row, which is the scrollable height; it is 0 when there are no
        /// images.
        /// </summary>
        public double ExtentHeight
        {
            get => _extentHeight;
            set
            {
                _extentHeight = value;
                RaisePropertyChanged(nameof(ExtentHeight));
            }
        }

        public double GalleryHeight
        {
            get => _galleryHeight;
            set
            {
                _galleryHeight = value;
                RaisePropertyChanged(nameof(GalleryHeight));
            }
        }

        public double GalleryWidth
        {
            get => _galleryWidth;
            set
            {
                // Equal values and widths at or below double.Epsilon are ignored, so a collapsed
                // view keeps its last width. Example: 0 to 800 lays out at once; 800 to 900 waits
                // for the timer.
                if (!_galleryWidth.Equals(value) && value > double.Epsilon)
                {
                    _previousGalleryWidth = _galleryWidth;
                    _galleryWidth = value;
                    // The first usable width is laid out synchronously, so the first display does
                    // not wait for the timer.
                    if (_previousGalleryWidth <= double.Epsilon && _galleryWidth > double.Epsilon)
                    {
                        _needUpdateGallery = true;
                        RecalculateSizes();
                    }
                    else if (_previousGalleryWidth > double.Epsilon && _galleryWidth > double.Epsilon)
                    {
                        _needUpdateGallery = true;
                        ScheduleSizesRecalculation(isStripeRecalculationNeeded: false);
                    }
                }
            }
        }
        public double StripeWidth
        {
            get => _stripeWidth;
            set
            {
                // Same rules as GalleryWidth, but a resize schedules a stripe recalculation as
                // well.
                if (!_stripeWidth.Equals(value) && value > double.Epsilon)
                {
                    _previousStripeWidth = _stripeWidth;
                    _stripeWidth = value;
                    if (_previousStripeWidth <= double.Epsilon &&
                        _stripeWidth > double.Epsilon)
                    {
                        _needUpdateStripe = true;
                        RecalculateSizes();
                    }
                    else if (_previousStripeWidth > double.Epsilon &&
                             _stripeWidth > double.Epsilon)
                    {
                        _needUpdateStripe = true;
                        ScheduleSizesRecalculation(isStripeRecalculationNeeded: true);
                    }
                }
            }
        }

        public int PreferredItemHeight
        {
            get => _preferredItemHeight;
            set
            {
                // Only the gallery is marked; the stripe uses DefaultItemHeight and does not
                // depend on this value.
                if (_preferredItemHeight != value)
                {
                    _preferredItemHeight = value;
                    _needUpdateGallery = true;
                    ScheduleSizesRecalculation(isStripeRecalculationNeeded: false);
                }
            }
        }

        /// <summary>
        /// The zoom as the number of thumbnails in a row: a row is about as high as the gallery's
        /// width shared among that many cells.
        /// </summary>
        public int CellsInRowCount
        {
            get => _cellsInRowCount;
            set
            {
                if (_cellsInRowCount != value)
                {
                    _cellsInRowCount = value;
                    _needUpdateGallery = true;
                    ScheduleSizesRecalculation(isStripeRecalculationNeeded: false);
                }
            }
        }

        private int _cellsInRowCount;

        /// <summary>
        /// Example: width 1000 with 4 cells gives 250; with 3 cells, truncation gives 333. A zero
        /// cell count or no width falls back to _preferredItemHeight.
        /// </summary>
        private int GetRowHeight()
        {
            return _cellsInRowCount > 0 && _galleryWidth > double.Epsilon
                ? (int)(_galleryWidth / _cellsInRowCount)
                : _preferredItemHeight;
        }

        /// <summary>
        /// Uses the default 100 ms delay and resolves the UI dispatcher from the container.
        /// </summary>
        public GallerySizesViewModel(Func<List<GalleryImageViewModel>> getSortedImages)
            : this(DefaultTileRecalculationDelay, getSortedImages, IOContainer.Instance.Resolve<IDispatcher>())
        {
        }

        /// <summary>
        /// A change to the images is laid out at once, so that each change reaches the view once.
        /// </summary>
        public void ScheduleSizesRecalculation(bool isStripeRecalculationNeeded, ImagesUpdateModeEnum updateMode,
            List<(GalleryImageViewModel, int)> addImages, List<(GalleryImageViewModel, int)> deleteImages)
        {
            _needUpdateGallery = true;
            _needUpdateStripe |= isStripeRecalculationNeeded;
            _updateMode = updateMode;
            _addImages = addImages;
            _deleteImages = deleteImages;
            RecalculateSizes();
        }

        public GallerySizesViewModel(TimeSpan tileRecalculationDelay, Func<List<GalleryImageViewModel>> getSortedImages, IDispatcher uiDispatcher)
        {
            _getSortedImages = getSortedImages;
            _uiDispatcher = uiDispatcher;
            _tileCalculator = new TilePanelCalculator();
            // The timer runs on the UI dispatcher at Send priority and stays off until a change
            // starts it.
            _updateTimer = _uiDispatcher.CreateDispatcherTimer(DispatcherPriority.Send);
            _updateTimer.Interval = tileRecalculationDelay;
            _updateTimer.IsEnabled = false;
            _updateTimer.Tick += RecalculateSizes;
        }

        public void ScheduleSizesRecalculation(bool isStripeRecalculationNeeded = true)
        {
            if (isStripeRecalculationNeeded)
            {
                _needUpdateStripe = true;
            }

            // A running timer is not restarted, so the delay counts from the first change of a
            // burst. Three changes within 100 ms give one tick.
            if (!_updateTimer.IsEnabled)
            {
                _updateTimer.Start();
            }
        }

        private void RecalculateSizes(object sender, EventArgs e)
        {
            RecalculateSizes();
        }

        private void RecalculateSizes()
        {
            // Stopping here makes the timer one-shot and cancels a pending tick when the method is
            // called directly.
            _updateTimer.Stop();

            List<GalleryImageViewModel> sortedImages = _getSortedImages();
            // Images without a DamModel are treated as square, with ratio 1.
            double[] aspectRatios = sortedImages.ConvertAll(image => image.Model.DamModel?.AspectRatio ?? 1).ToArray();
            // Rows are computed on every call, even when only the stripe is dirty, because the
            // event always carries them.
            List<GalleryImagesRowViewModel> rows = CalculateImageRows(sortedImages, aspectRatios, _galleryWidth, GetRowHeight());
            // The stripe is laid out only when it is flagged and has a positive width; otherwise
            // the flag stays set for a later call.
            if (_needUpdateStripe && _stripeWidth > 0)
            {
                CalculateImageStripe(sortedImages, aspectRatios, _stripeWidth);
                _needUpdateStripe = false;
            }

            if (_needUpdateGallery && _galleryWidth > 0)
            {
                GalleryImagesRowViewModel lastRow = rows.LastOrDefault();
                ExtentHeight = lastRow != null ? (lastRow.VerticalOffset + lastRow.Height) : 0;
                _needUpdateGallery = false;
            }

            // The arguments are captured before the reset, so the next layout carries Snapshot and
            // no lists.
            var args = new SizesRecalculatedArgs(sortedImages, rows, _updateMode, _addImages, _deleteImages);
            _updateMode = ImagesUpdateModeEnum.Snapshot;
            _addImages = null;
            _deleteImages = null;
            SizesRecalculated?.Invoke(args);
        }

        /// <summary>
        /// Rows consume images in order through the shared imageIndex. The layout must hold exactly
        /// as many items in total as there are sorted images.
        /// </summary>
        private List<GalleryImagesRowViewModel> CreateImagesRows(List<GalleryImageViewModel> sortedImages, List<TiledSizesRow> layoutSizes)
        {
            var imageIndex = 0;
            var imageRows = layoutSizes.Select(rowSize =>
            {
                // Select is deferred: the per-image writes and the index advance happen only when
                // items is enumerated, and rows must be enumerated in order for the index to
                // match.
                var items = rowSize.ItemsSizes.Select(itemSize =>
                {
                    GalleryImageViewModel image = sortedImages[imageIndex++];
                    image.PreviewWidth = itemSize.Width;
                    image.PreviewHeight = rowSize.Height;
                    image.HorizontalOffset = itemSize.HorizontalOffset;
                    image.VerticalOffset = rowSize.VerticalOffset;
                    image.GalleryBounds = new System.Windows.Rect(itemSize.HorizontalOffset, rowSize.VerticalOffset, itemSize.Width, rowSize.Height);
                    return image;
                });
                var row = new GalleryImagesRowViewModel(rowSize.Height, rowSize.VerticalOffset, items);
                return row;
            }).ToList();

            return imageRows;
        }

        private List<GalleryImagesRowViewModel> CalculateImageRows(List<GalleryImageViewModel> sortedImages, double[] aspectRatios, double galleryWidth, int preferredItemHeight)
        {
            // With no usable width, the layout falls back to DefaultItemHeight and to the same
            // last argument the stripe uses.
            var sizes = galleryWidth > double.Epsilon 
                ?_tileCalculator.GetLayout(galleryWidth, aspectRatios, preferredItemHeight, -1) 
                :_tileCalculator.GetLayout(galleryWidth, aspectRatios, DefaultItemHeight, 1);
            // An empty image list yields no rows, although the layout is still requested.
            return !sortedImages.Any() ? new List<GalleryImagesRowViewModel>() : CreateImagesRows(sortedImages, sizes);
        }

        private void CalculateImageStripe(List<GalleryImageViewModel> sortedImages, double[] aspectRatios, double stripeWidth)
        {
            // Each layout row supplies the first item size for one image, so the layout must
            // return at least one row per image.
            List<TiledSizesRow> stripeSizes = _tileCalculator.GetLayout(stripeWidth + 4, aspectRatios, DefaultItemHeight, 1);
            int imageIndex = 0;
            sortedImages.ForEach(image =>
            {
                TiledSizesRow sizes = stripeSizes[imageIndex++];
                image.HorizontalStripePreviewWidth = sizes.ItemsSizes[0].Width;
                image.HorizontalStripePreviewHeight = sizes.Height;
                image.HorizontalStripeBounds = new System.Windows.Rect(sizes.ItemsSizes[0].HorizontalOffset, sizes.VerticalOffset, sizes.ItemsSizes[0].Width, sizes.Height);
            });
        }
    }
}
