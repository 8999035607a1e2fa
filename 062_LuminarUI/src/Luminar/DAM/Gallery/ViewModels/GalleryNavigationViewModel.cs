/*
 * Keyboard navigation and view switching for a gallery laid out in rows of images. Each move first
 * locates the current row by binary search over the row start offsets from SetRowsOffsets. It then
 * picks a destination row and image through the GetImage helpers and applies it through
 * SetCurrent, SetCurrentForMultiSelection or SetCurrentForRowSelection. Those methods keep
 * SelectedImage, SelectedImagesRow and the collection's current item in step. The constructor also
 * registers the gallery commands on the shared command mediator. Until SetRowsOffsets has run,
 * every row lookup fails and most moves change nothing.
 */
namespace Luminar.DAM.Gallery.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Luminar.DAM.Core.Collections;
    using Luminar.DAM.Core.Interfaces.Gallery;
    using VIewModels;
    using Common.MVVM;
    using Common.Web.Helpers;
    using Common.Infrastructure.Common.Extensions;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Mediators;
    using Common.Infrastructure.Logics.Special;
    using Common.Infrastructure.Enums;
    using Luminar.DAM.Core.Mediators;

    public class GalleryNavigationViewModel : ObservableItem
    {
        #region Private Fields

        /// <summary>
        /// The moves read the starting image from this collection's CurrentSelectedImage;
        /// SetGalleryImagesCollection can replace it at any time.
        /// </summary>
        private GalleryImagesCollection _images;
        /// <summary>
        /// Held by reference, so changes the caller makes to this list are seen here; its order
        /// must match _rowsOffsets.
        /// </summary>
        private List<GalleryImagesRowViewModel> _imagesRows;
        /// <summary>
        /// Only GalleryHeight and PreferredItemHeight are read here, to size a page move.
        /// </summary>
        private GallerySizesViewModel _sizes;

        /// <summary>
        /// Null until SetRowsOffsets is called, and while it is null every row lookup returns -1.
        /// </summary>
        private double[] _rowsOffsets;

        private IGalleryImageViewModel _selectedImage;
        private GalleryImagesRowViewModel _selectedImagesRow;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned; for an interface
        /// type, != compares references.
        /// </summary>
        public IGalleryImageViewModel SelectedImage
        {
            get { return _selectedImage; }
            private set
            {
                if (_selectedImage != value)
                {
                    _selectedImage = value;
                    RaisePropertyChanged(nameof(SelectedImage));
                }
            }
        }

        public GalleryImagesRowViewModel SelectedImagesRow
        {
            get { return _selectedImagesRow; }
            private set
            {
                if (_selectedImagesRow != value)
                {
                    _selectedImagesRow = value;
                    RaisePropertyChanged(nameof(SelectedImagesRow));
                }
            }
        }

        #endregion        

        /// <summary>
        /// Each construction assigns its own handlers to the mediator's gallery commands, so the
        /// commands run on whichever instance assigned them last.
        /// </summary>
        public GalleryNavigationViewModel(GalleryImagesCollection images, List<GalleryImagesRowViewModel> imagesRows, GallerySizesViewModel sizes)
        {
            _images = images;
            _imagesRows = imagesRows;
            _sizes = sizes;

            var mediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            mediator.GalleryCommands.NavigateToSingleImageView.ActionExecute = NavigateToSingleImageViewExecute;
            mediator.GalleryCommands.NavigateToSingleImageView.FunctionCanExecute = NavigateToSingleImageViewCanExecute;
            mediator.GalleryCommands.NavigateToGalleryView.ActionExecute = NavigateToGalleryViewExecute;
            mediator.GalleryCommands.NavigateToGalleryView.FunctionCanExecute = NavigateToGalleryViewCanExecute;
            mediator.GalleryCommands.SwitchView.ActionExecute = SwitchViewExecute;
            mediator.GalleryCommands.SwitchView.FunctionCanExecute = SwitchViewCanExecute;
        }

        #region Public methods

        /// <summary>
        /// A null image clears SelectedImage but leaves SelectedImagesRow as it was.
        /// </summary>
        public void UpdateSelected(IGalleryImageViewModel image)
        {
            SelectedImage = image;
            if (image != null)
            {
                // The row is found from the image's top offset, so the offsets must already be set
                // for the row to update.
                int imgaesRowIndex = GetImagesRowIndexByVerticalOffset(image.VerticalOffset);
                if (imgaesRowIndex >= 0 && imgaesRowIndex < _imagesRows.Count)
                {
                    SelectedImagesRow = _imagesRows[imgaesRowIndex];
                }
            }
        }

        /// <summary>
        /// Offsets must be ascending, one per row, in the same order as the rows list, because
        /// lookup uses a binary search and indexes rows by the result.
        /// </summary>
        /// <summary>
        /// The collection of the container whose images the gallery shows.
        /// </summary>
        public void SetGalleryImagesCollection(GalleryImagesCollection images)
        {
            _images = images;
        }

        public void SetRowsOffsets(double[] rowsOffsets)
        {
            _rowsOffsets = rowsOffsets;
        }

        #endregion

        #region Commands

        /// <summary>
        /// True only in the Gallery module, with both this view model's SelectedImage and the
        /// collection's current image set.
        /// </summary>
        private bool NavigateToSingleImageViewCanExecute()
        {
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery)
                && SelectedImage != null)
            {
                return _images?.CurrentSelectedImage != null;
            }
            return false;
        }

        /// <summary>
        /// Relies on CanExecute having checked that the collection's current image is not null.
        /// </summary>
        private void NavigateToSingleImageViewExecute()
        {
            _images.CurrentSelectedImage.NavigateToSingleImageViewCommand?.Execute();
            // The analytics send is passed to DontAwait and is not awaited here.
            Analytics.SendAsync(AnalyticsEventsEnum.ScreenView, NavigationToViewEnum.SingleImage.ToString()).DontAwait();
        }

        private void NavigateToGalleryViewExecute()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            Analytics.SendAsync(AnalyticsEventsEnum.ScreenView, NavigationToViewEnum.Gallery.ToString()).DontAwait();
        }

        /// <summary>
        /// Allowed only from the SingleImage or Results modules, and never in plugin mode.
        /// </summary>
        private bool NavigateToGalleryViewCanExecute()
        {
            var cur = NavigationManager.Instance.GetCurrentModule();
            return (cur == NavigationToViewEnum.SingleImage || cur == NavigationToViewEnum.Results) && !Common.Plugin.PluginManager.Instance.IsPluginMode;
        }

        private void SwitchViewExecute()
        {
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery))
            {
                NavigateToSingleImageViewExecute();
            }
            else
            {
                NavigateToGalleryViewExecute();
            }
        }

        private bool SwitchViewCanExecute()
        {
            // Plugin mode is checked again because the single-image check does not test it; this
            // disables switching both ways in plugin mode.
            return (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery) ? NavigateToSingleImageViewCanExecute() : NavigateToGalleryViewCanExecute())
                && !Common.Plugin.PluginManager.Instance.IsPluginMode;
        }

        /// <summary>
        /// Starts from the current image's left edge, so the search finds the nearest image that
        /// begins before it.
        /// </summary>
        public void OnMoveLeftRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                GetImageToTheLeft(currentImage.VerticalOffset, currentImage.HorizontalOffset, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                ChangeImagesSelection(destinationRow, destinationImage);
            }
        }

        public void OnMoveRightRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                GetImageToTheRight(currentImage.VerticalOffset, currentImage.HorizontalOffset, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                ChangeImagesSelection(destinationRow, destinationImage);
            }
        }

        public void OnMoveUpRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                // Uses the image's horizontal midpoint so the row above is probed under its
                // centre; for example HorizontalOffset 120 with PreviewWidth 80 probes x = 160.
                GetImageAbove(currentImage.VerticalOffset, currentImage.HorizontalOffset + currentImage.PreviewWidth / 2, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                if (ImageMultiSelectionModifierPressed())
                {
                    // The row comes from SelectedImage here, not from the collection's current
                    // image used for the destination.
                    var currentImageRowIdx = GetImagesRowIndexByVerticalOffset(SelectedImage.VerticalOffset);
                    if (currentImageRowIdx >= 0 && currentImageRowIdx < _imagesRows.Count)
                    {
                        var currentImagesRow = _imagesRows[currentImageRowIdx];
                        // In the top row GetImageAbove returns that same row, so the range runs
                        // from its first image to SelectedImage, and the current item becomes the
                        // first image.
                        if (currentImageRowIdx == 0)
                        {
                            SetCurrentForRowSelection(currentImagesRow, currentImagesRow.Images.First(), SelectedImage, true, true);
                        }
                        else if (destinationRow.Images.Any(x => x.IsMultiSelected))
                        {
                            // The current row is passed before the destination row so that the
                            // second call's SelectedImage, the destination image, is the one kept.
                            SetCurrentForRowSelection(currentImagesRow, currentImagesRow.Images.First(), SelectedImage, false, false);
                            SetCurrentForRowSelection(destinationRow, destinationImage, destinationRow.Images.Last(), false, true);
                        }
                        else
                        {
                            // The range passed for the destination row runs from destinationImage
                            // to the row's last image, and setCurrentToFirst makes
                            // destinationImage current.
                            SetCurrentForRowSelection(currentImagesRow, currentImagesRow.Images.First(), SelectedImage, true, false);
                            SetCurrentForRowSelection(destinationRow, destinationImage, destinationRow.Images.Last(), true, true);
                        }
                    }
                }
                else
                {
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        public void OnMoveDownRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                // Same midpoint probe as moving up, but into the row below.
                GetImageBelow(currentImage.VerticalOffset, currentImage.HorizontalOffset + currentImage.PreviewWidth / 2, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                if (ImageMultiSelectionModifierPressed())
                {
                    var currentImageRowIdx = GetImagesRowIndexByVerticalOffset(SelectedImage.VerticalOffset);
                    if (currentImageRowIdx >= 0 && currentImageRowIdx < _imagesRows.Count)
                    {
                        var currentImagesRow = _imagesRows[currentImageRowIdx];
                        // In the last row GetImageBelow returns that same row, so the range runs
                        // from SelectedImage to its last image, and the last image becomes
                        // current.
                        if (currentImageRowIdx == _imagesRows.Count - 1)
                        {
                            SetCurrentForRowSelection(currentImagesRow, SelectedImage, currentImagesRow.Images.Last(), true, false);
                        }
                        else if (destinationRow.Images.Any(x => x.IsMultiSelected))
                        {
                            // The current row goes first so the destination row's call sets the
                            // final SelectedImage; with setCurrentToFirst false that is
                            // destinationImage, the range's last.
                            SetCurrentForRowSelection(currentImagesRow, SelectedImage, currentImagesRow.Images.Last(), false, true);
                            SetCurrentForRowSelection(destinationRow, destinationRow.Images.First(), destinationImage, false, false);
                        }
                        else
                        {
                            SetCurrentForRowSelection(currentImagesRow, SelectedImage, currentImagesRow.Images.Last(), true, true);
                            SetCurrentForRowSelection(destinationRow, destinationRow.Images.First(), destinationImage, true, false);
                        }
                    }
                }
                else
                {
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        /// <summary>
        /// Needs a current image only to find its row; an empty row gives a null image, and then
        /// only SelectedImagesRow is set.
        /// </summary>
        public void OnMoveFirstInRowRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                var imagesRowIndex = GetImagesRowIndexByVerticalOffset(currentImage.VerticalOffset);
                if (imagesRowIndex >= 0 && imagesRowIndex < _imagesRows.Count)
                {
                    var destinationRow = _imagesRows[imagesRowIndex];
                    var destinationImage = destinationRow.Images.FirstOrDefault();
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        public void OnMoveLastInRowRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                var imagesRowIndex = GetImagesRowIndexByVerticalOffset(currentImage.VerticalOffset);
                if (imagesRowIndex >= 0 && imagesRowIndex < _imagesRows.Count)
                {
                    var destinationRow = _imagesRows[imagesRowIndex];
                    var destinationImage = destinationRow.Images.LastOrDefault();
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        /// <summary>
        /// A current image is required even though the target is always the first image of the
        /// first row.
        /// </summary>
        public void OnMoveFirstRequested()
        {
            if (_images?.CurrentSelectedImage != null)
            {
                var destinationRow = _imagesRows.FirstOrDefault();
                if (destinationRow != null)
                {
                    var destinationImage = destinationRow.Images.FirstOrDefault();
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        public void OnMoveLastRequested()
        {
            if (_images?.CurrentSelectedImage != null)
            {
                var destinationRow = _imagesRows.LastOrDefault();
                if (destinationRow != null)
                {
                    var destinationImage = destinationRow.Images.LastOrDefault();
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        public void OnMovePageUpRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                // The page moves probe the destination row under the current image's horizontal
                // midpoint.
                var middleLeftOffset = currentImage.HorizontalOffset + currentImage.PreviewWidth / 2;
                GetImageAboveToPage(currentImage.VerticalOffset, middleLeftOffset, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                // Skips the update when paging lands back on the selected image or finds none, for
                // example when a page is zero rows.
                if (destinationImage != SelectedImage && destinationImage != null)
                {
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        public void OnMovePageDownRequested()
        {
            var currentImage = _images?.CurrentSelectedImage;
            if (currentImage != null)
            {
                var middleLeftOffset = currentImage.HorizontalOffset + currentImage.PreviewWidth / 2;
                GetImageBelowToPage(currentImage.VerticalOffset, middleLeftOffset, out GalleryImagesRowViewModel destinationRow, out IGalleryImageViewModel destinationImage);
                if (destinationImage != SelectedImage && destinationImage != null)
                {
                    ChangeImagesSelection(destinationRow, destinationImage);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Whole rows that fit in the gallery height, truncated: height 900 with item height 200
        /// gives 4; a gallery shorter than one item gives 0.
        /// </summary>
        private int GetCountRowsInScreen()
        {
            return (int)(_sizes.GalleryHeight / _sizes.PreferredItemHeight);
        }

        /// <summary>
        /// Reads the live keyboard state at call time, so either Shift key counts as the
        /// multi-selection modifier.
        /// </summary>
        private bool ImageMultiSelectionModifierPressed()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        private void ChangeImagesSelection(GalleryImagesRowViewModel row, IGalleryImageViewModel image)
        {
            // Shift only extends the selection in the Gallery module; elsewhere it moves the
            // single selection.
            if (ImageMultiSelectionModifierPressed() && NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery))
            {
                SetCurrentForMultiSelection(row, image);
            }
            else
            {
                SetCurrent(row, image);
            }
        }

        /// <summary>
        /// If nothing lies right of the offset in the current row, wraps to the first image of the
        /// next row; in the last row the image stays null.
        /// </summary>
        private void GetImageToTheRight(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var currentRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            if (currentRowIndex >= 0)
            {
                row = _imagesRows[currentRowIndex];
                image = _imagesRows[currentRowIndex].GetFirstImageAfterOffset(horizontalOffset);

                if (image == null && currentRowIndex < _imagesRows.Count - 1)
                {
                    row = _imagesRows[currentRowIndex + 1];
                    image = _imagesRows[currentRowIndex + 1].Images.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Mirror of moving right: wraps to the last image of the previous row, and in the first
        /// row the image stays null.
        /// </summary>
        private void GetImageToTheLeft(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var currentRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            if (currentRowIndex >= 0)
            {
                row = _imagesRows[currentRowIndex];
                image = _imagesRows[currentRowIndex].GetLastImageBeforeOffset(horizontalOffset);

                if (image == null && currentRowIndex > 0)
                {
                    row = _imagesRows[currentRowIndex - 1];
                    image = _imagesRows[currentRowIndex - 1].Images.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// From the top row there is no row above, so it moves left within that row instead; a
        /// failed lookup (-1) leaves both results null.
        /// </summary>
        private void GetImageAbove(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var imagesRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            if (imagesRowIndex > 0)
            {
                row = _imagesRows[imagesRowIndex - 1];
                image = _imagesRows[imagesRowIndex - 1].GetImageAtOffset(horizontalOffset);
            }
            else if (imagesRowIndex == 0 && _imagesRows.Count > 0)
            {
                row = _imagesRows[imagesRowIndex];
                image = _imagesRows[imagesRowIndex].GetLastImageBeforeOffset(horizontalOffset);
            }
        }

        /// <summary>
        /// From the last row it moves right within that row; a lookup of -1 also passes the first
        /// test when rows exist, and so lands on row 0.
        /// </summary>
        private void GetImageBelow(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var imagesRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            if (imagesRowIndex < _imagesRows.Count - 1)
            {
                row = _imagesRows[imagesRowIndex + 1];
                image = _imagesRows[imagesRowIndex + 1].GetImageAtOffset(horizontalOffset);
            }
            else if (imagesRowIndex == _imagesRows.Count - 1)
            {
                row = _imagesRows[imagesRowIndex];
                image = _imagesRows[imagesRowIndex].GetFirstImageAfterOffset(horizontalOffset);
            }
        }

        /// <summary>
        /// Example with 4 rows per page: from row 5 it goes to row 1; from row 2 it clamps to row
        /// 0; from row 0 it moves left within the row.
        /// </summary>
        private void GetImageAboveToPage(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var imagesRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            var countRowsInScreen = GetCountRowsInScreen();
            if (imagesRowIndex - countRowsInScreen >= 0)
            {
                row = _imagesRows[imagesRowIndex - countRowsInScreen];
                image = _imagesRows[imagesRowIndex - countRowsInScreen].GetImageAtOffset(horizontalOffset);
            }
            else if (imagesRowIndex == 0)
            {
                row = _imagesRows[imagesRowIndex];
                image = _imagesRows[imagesRowIndex].GetLastImageBeforeOffset(horizontalOffset);
            }
            else
            {
                row = _imagesRows[0];
                image = _imagesRows[0].GetImageAtOffset(horizontalOffset);
            }
        }

        /// <summary>
        /// Example with 4 rows per page and 10 rows: from row 1 it goes to row 5; from row 8 it
        /// clamps to row 9; from row 9 it moves right within the row.
        /// </summary>
        private void GetImageBelowToPage(double verticalOffset, double horizontalOffset, out GalleryImagesRowViewModel row, out IGalleryImageViewModel image)
        {
            row = null;
            image = null;
            var imagesRowIndex = GetImagesRowIndexByVerticalOffset(verticalOffset);
            var countRowsInScreen = GetCountRowsInScreen();
            if (imagesRowIndex + countRowsInScreen < _imagesRows.Count)
            {
                row = _imagesRows[imagesRowIndex + countRowsInScreen];
                image = _imagesRows[imagesRowIndex + countRowsInScreen].GetImageAtOffset(horizontalOffset);
            }
            else if (imagesRowIndex == _imagesRows.Count - 1)
            {
                row = _imagesRows[imagesRowIndex];
                image = _imagesRows[imagesRowIndex].GetFirstImageAfterOffset(horizontalOffset);
            }
            else
            {
                row = _imagesRows[_imagesRows.Count - 1];
                image = _imagesRows[_imagesRows.Count - 1].GetImageAtOffset(horizontalOffset);
            }
        }

        /// <summary>
        /// Maps an offset to the row whose start is the largest value not above it, by binary
        /// search over the ascending offsets.
        /// </summary>
        private int GetImagesRowIndexByVerticalOffset(double verticalOffset)
        {
            if (_rowsOffsets != null)
            {
                // An exact match returns that row's index; otherwise BinarySearch returns the
                // complement of the index of the next larger element.
                int index = Array.BinarySearch(_rowsOffsets, verticalOffset);
                if (index < 0)
                {
                    // Offsets {0, 200, 450} with 300 give ~2 = -3, and ~(-3) - 1 = 1, which is row
                    // 1; an offset of 1000 gives row 2; -5 gives -1.
                    index = ~index - 1;
                }
                // The range is checked only against the offsets array; callers that index
                // _imagesRows rely on both having the same length.
                if (index >= 0 && index < _rowsOffsets.Length)
                {
                    return index;
                }
            }
            // -1 means no row: either no offsets are set yet, or the offset lies above the first
            // row.
            return -1;
        }

        /// <summary>
        /// The row is assigned even when image is null, so null outputs from a failed lookup clear
        /// SelectedImagesRow while SelectedImage keeps its value.
        /// </summary>
        private void SetCurrent(GalleryImagesRowViewModel row, IGalleryImageViewModel image)
        {
            SelectedImagesRow = row;
            if (image != null)
            {
                SelectedImage = image;
                _images.SetCurrentItem(image);
            }
        }

        private void SetCurrentForMultiSelection(GalleryImagesRowViewModel row, IGalleryImageViewModel image)
        {
            SelectedImagesRow = row;
            if (image != null)
            {
                // The previous selection must be read before SelectedImage is overwritten, because
                // the collection receives both images.
                var prev = SelectedImage;
                SelectedImage = image;
                _images.SetCurrentItemWithoutSuperSelection(image, prev);
            }
        }

        /// <summary>
        /// Hands the collection a range within one row; selectRow and setCurrentToFirst are passed
        /// through, and setCurrentToFirst also decides which end becomes SelectedImage.
        /// </summary>
        private void SetCurrentForRowSelection(GalleryImagesRowViewModel row, IGalleryImageViewModel first, IGalleryImageViewModel last, bool selectRow, bool setCurrentToFirst)
        {
            SelectedImagesRow = row;
            // Nothing but the row changes unless both ends exist, for example when the row's first
            // or last image is missing.
            if (first != null && last != null)
            {
                SelectedImage = setCurrentToFirst ? first : last;
                _images.SetCurrentItemWithoutSuperSelection(row, first, last, selectRow, setCurrentToFirst);
            }
        }

        #endregion
    }
}
