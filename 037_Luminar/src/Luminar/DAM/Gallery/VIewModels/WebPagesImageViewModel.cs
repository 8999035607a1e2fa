/*
 * Wraps one gallery photo for the web pages layout. It owns a WebPagesImageModel, hands itself to
 * that model as the callback target, and turns the model's callbacks into property change
 * notifications for the view. The view reports when the photo's row comes into or leaves view, and
 * this class forwards that to the model. The layout writes the size and offset values, which this
 * class only stores and announces. Dispose releases the model this object created.
 */
using System;
using Common.Core.Tasks;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.VIewModels
{
    /// <summary>
    /// One photo of a web page being made: its preview (through the web pages' image model, loaded
    /// while its row is in view) and the place the page's layout gives it.
    /// </summary>
    public class WebPagesImageViewModel : ObservableItem, IGalleryImageModelBehavior, IDisposable
    {
        private readonly WebPagesImageModel _model;
        private double _previewWidth;
        private double _previewHeight;
        private double _horizontalOffset;
        private bool _isPreviewUpdating;

        public event Action AccessibilityAltered;

        public WebPagesImageViewModel(IDAMImageModel image,
            IPreviewManager previewManager,
            PriorityQueuedTaskProvider commonPreviewTaskProvider,
            PriorityQueuedTaskProvider generatingPreviewTaskProvider,
            INavigationManager navigationManager,
            IDAMSettings settings)
        {
            Image = image;
            // Passing this as the behaviour argument routes the model's updates back into the
            // explicit interface methods at the end of the class.
            _model = new WebPagesImageModel(image, previewManager, commonPreviewTaskProvider,
                generatingPreviewTaskProvider, this, navigationManager);
        }

        public IDAMImageModel Image { get; }

        public string FileName => _model.FileName;

        /// <summary> Width over height; 1 when the photo's size is not known. </summary>
        public double AspectRatio => Image.AspectRatio > 0 ? Image.AspectRatio : 1;

        /// <summary>
        /// Read from the model on each access; the view picks up a new preview only when
        /// UIPreviewUpdated or ImageStateChanged raises a change for this name.
        /// </summary>
        public IPreviewImage PreviewImage => _model.PreviewImage;

        public bool IsPreviewUpdating
        {
            get => _isPreviewUpdating;
            private set => SetProperty(ref _isPreviewUpdating, value);
        }

        /// <summary>
        /// Written by whoever lays the page out; this class does nothing with the value besides
        /// notifying.
        /// </summary>
        public double PreviewWidth
        {
            get => _previewWidth;
            set => SetProperty(ref _previewWidth, value);
        }

        public double PreviewHeight
        {
            get => _previewHeight;
            set => SetProperty(ref _previewHeight, value);
        }

        /// <summary> The photo's left edge in its row. </summary>
        public double HorizontalOffset
        {
            get => _horizontalOffset;
            set => SetProperty(ref _horizontalOffset, value);
        }

        /// <summary>
        /// Visibility calls go straight to the model, so scrolling rather than construction decides
        /// when the preview is requested and released.
        /// </summary>
        public void BroughtIntoView() => _model.NotifyImageVisible();

        public void BroughtOutOfView() => _model.NotifyImageHidden();

        /// <summary>
        /// Releases the model, which this class created and which no other object holds through it.
        /// </summary>
        public void Dispose() => _model.Dispose();

        /// <summary>
        /// The preview callbacks and the state callback both raise a change for PreviewImage, since
        /// the model may hand back a different image after each.
        /// </summary>
        void IGalleryImageModelBehavior.UIPreviewUpdated() => RaisePropertyChanged(nameof(PreviewImage));
        void IGalleryImageModelBehavior.ImagePreviewUpdating(bool isUpdating) => IsPreviewUpdating = isUpdating;
        /// <summary>
        /// Both accessibility callbacks fire the same parameterless event; the accessibility value
        /// passed in is dropped, so listeners must read what they need themselves.
        /// </summary>
        void IGalleryImageModelBehavior.AccessibilityChanged(bool accessibility) => AccessibilityAltered?.Invoke();
        void IGalleryImageModelBehavior.AccessibilityUpdated() => AccessibilityAltered?.Invoke();
        void IGalleryImageModelBehavior.ImageStateChanged() => RaisePropertyChanged(nameof(PreviewImage));
        /// <summary>
        /// Selection, rating, flag, colour and raw-plus-jpeg callbacks have no effect, and this
        /// class exposes none of those values.
        /// </summary>
        void IGalleryImageModelBehavior.ImageSelected() { /* no-op */ }
        void IGalleryImageModelBehavior.ImageMultiSelected() { /* no-op */ }
        void IGalleryImageModelBehavior.ImageUnselected() { /* no-op */ }
        void IGalleryImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType) { /* no-op */ }
        void IGalleryImageModelBehavior.RatingUpdated(int rating) { /* no-op */ }
        void IGalleryImageModelBehavior.UpdateRawJpgAndVirtualCopyAttributes() { /* no-op */ }
        void IGalleryImageModelBehavior.UserAttributesUpdated() { /* no-op */ }
        void IGalleryImageModelBehavior.ColorUpdated(ImageColorType imageColorType) { /* no-op */ }
        void IGalleryImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType) { /* no-op */ }
    }
}
