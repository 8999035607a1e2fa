/*
 * Holds bindable state for the generative image view: the current and original images, a zoomed
 * part, sizes, orientation, grid and mask flags, and control settings. The constructor creates a
 * GenerativeZoomImageViewModel, and the loading, reset, size and key methods forward to it. Two
 * boolean triggers are flipped rather than set, so each flip raises a change notification the view
 * can react to.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.MVVM;
using MiplWrapper;
using Prism.Events;
using System.Windows;
using System.Windows.Input;
using Common.ImageProcessing.Primitives;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    /// <summary>
    /// All state is held in properties that raise change notifications through SetProperty, so the
    /// view can bind to them.
    /// </summary>
    public class GenerativeImageViewModel : ObservableItem

    {
        private ISplitCompareVisibilityViewModel _splitCompareVisibilityViewModel;
        
        private ImageVary _glImageOriginal;
        private bool _isGridLinesVisible;
        private ImageOrientationEnum _imageOrientation;

        private ImageVary _glImage;
        private double _imageWidth;
        private double _imageHeight;
        private IntSize _imageSize;
        private bool _updateControlTrigger;
        private bool _clearMaskTrigger;
        private ImageVary _partImageZoom;
        private bool _isMaskVisible;
        private bool _isFillEmptyMask;
        private IControlSettings _controlSettings;
        
        /// <summary>
        /// Public setter, yet every forwarding method dereferences it without a null check, so
        /// assigning null here makes those calls throw.
        /// </summary>
        public GenerativeZoomImageViewModel ZoomImageViewModel { get; set; }

        public GenerativeImageViewModel(IGenerativeRenderManager renderManager, IEventAggregator eventAggregator, IGenerativeBrushViewModel brushViewModel)
        {
            ZoomImageViewModel = new GenerativeZoomImageViewModel(renderManager, eventAggregator, brushViewModel);
        }

        public bool IsGridLinesVisible
        {
            get => _isGridLinesVisible;
            set => SetProperty(ref _isGridLinesVisible, value);
        }

        public ImageOrientationEnum ImageOrientation
        {
            get => _imageOrientation;
            set => SetProperty(ref _imageOrientation, value);
        }

        public IntSize ImageSize
        {
            get => _imageSize;
            set => SetProperty(ref _imageSize, value);
        }

        public double ImageWidth
        {
            get => _imageWidth;
            set => SetProperty(ref _imageWidth, value);
        }

        public double ImageHeight
        {
            get => _imageHeight;
            set => SetProperty(ref _imageHeight, value);
        }

        public ImageVary GLImageOriginal
        {
            get => _glImageOriginal;
            set => SetProperty(ref _glImageOriginal, value);
        }

        public ImageVary GLImage
        {
            get => _glImage;
            set => SetProperty(ref _glImage, value);
        }

        public ISplitCompareVisibilityViewModel SplitCompareVisibilityViewModel
        {
            get => _splitCompareVisibilityViewModel;
            set => SetProperty(ref _splitCompareVisibilityViewModel, value);
        }

        /// <summary>
        /// Only the change matters, not the value: LoadControl inverts it on each call so the view
        /// is told to refresh even when the settings object is the same.
        /// </summary>
        public bool UpdateControlTrigger
        {
            get => _updateControlTrigger;
            set => SetProperty(ref _updateControlTrigger, value);
        }

        /// <summary>
        /// Inverted by ResetControlSettings so the view sees a change notification on every reset,
        /// whatever its current value.
        /// </summary>
        public bool ClearMaskTrigger
        {
            get => _clearMaskTrigger;
            set => SetProperty(ref _clearMaskTrigger, value);
        }


        public ImageVary PartImageZoom
        {
            get => _partImageZoom;
            set => SetProperty(ref _partImageZoom, value);
        }

        public bool IsMaskVisible
        {
            get => _isMaskVisible;
            set => SetProperty(ref _isMaskVisible, value);
        }

        public bool IsFillEmptyMask
        {
            get => _isFillEmptyMask;
            set => SetProperty(ref _isFillEmptyMask, value);
        }

        public IControlSettings ControlSettings
        {
            get => _controlSettings;
            set => SetProperty(ref _controlSettings, value);
        }

        /// <summary>
        /// The settings are stored and the trigger is flipped before the zoom view model loads
        /// them, so the bound settings are already up to date when the view reacts.
        /// </summary>
        public void LoadControl(IControlSettings controlSettings)
        {
            ControlSettings = controlSettings;
            UpdateControlTrigger = !UpdateControlTrigger;
            ZoomImageViewModel.LoadControlSettings(controlSettings);
        }

        public void SetImageLoaded()
        {
            ZoomImageViewModel.ImageLoaded();
        }
        
        public Size GetAvailableImageSize()
        {
            return ZoomImageViewModel.GetAvailableImageSize();
        }
#region ControlFunc
        /// <summary>
        /// The zoom view model resets first; the mask trigger is flipped afterwards.
        /// </summary>
        public void ResetControlSettings()
        {
            ZoomImageViewModel.ResetControlSettings();
            ClearMaskTrigger = !ClearMaskTrigger;
        }
        
        public void KeyDownCommand(KeyEventArgs args)
        {
            ZoomImageViewModel.KeyDownCommand(args);
        }
#endregion
    }
}
