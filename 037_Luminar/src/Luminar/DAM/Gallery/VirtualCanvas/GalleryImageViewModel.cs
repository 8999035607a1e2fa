/*
 * Represents one image on the gallery's virtual canvas. The constructor builds a GalleryImageModel
 * over the DAM image, passing itself as that model's IGalleryImageModelBehavior, and then builds a
 * GalleryImageAttributesViewModel over the same model. Model callbacks come back through the
 * explicit interface methods, which either raise property changes here or forward rating, color,
 * flag, raw/JPEG and edit-state updates to the attributes view model. Click commands pass
 * selection gestures to a behavior object supplied through SetBehavior, while layout code sets
 * bounds, offsets and preview sizes directly. Row visibility changes reach the model through
 * BroughtIntoView and BroughtOutOfView.
 */
using System;
using Common.Core.Images.Base;
using Common.Core.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Common.Native.Threads;
using Common.Native.Threads.MultimediaTimer;
using Common.Web.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Controls.ResourceDictionaries.Attributes;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Gallery.Modulation;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Infrastructure.Constants;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    public class GalleryImageViewModel : ObservableItem, IVirtualChild, IGalleryImageModelBehavior, IDisposable
    {
        private volatile bool _disposed;
        /// <summary>
        /// Mirrors Model.IsMultiSelected only when set through SetIsMultiSelected; the property
        /// setter writes this field alone.
        /// </summary>
        private bool _isMultiSelected = false;
        private readonly IContextMenuItemsFactory _menuItemsFactory;
        /// <summary>
        /// Supplied after construction by SetBehavior. Every use goes through ?., so selection
        /// commands do nothing before it is set and after Dispose.
        /// </summary>
        private IGalleryImageViewModelBehavior<GalleryImageViewModel> _galleryImageViewModelBehavior;
        /// <summary>
        /// Supplied by the constructor and replaceable through SetUIBehavior; it receives
        /// aspect-ratio changes.
        /// </summary>
        private IGalleryImageViewModelUIBehavior _galleryImageViewModelUIBehavior;
        private double _stripePreviewWidth;
        private double _stripePreviewHeight;
        private DelegateCommand _navigateToSingleImageViewCommand;
        private DelegateCommand _setCurrentImageCommand;
        private DelegateCommand _setSuperSelectCommand;
        private DelegateCommand _setMultiselectCommand;
        private DelegateCommand _setMultiselectRangeCommand;
        private DelegateCommand _setMultiselectRightButtonCommand;
        private bool _isAccessible;

        /// <summary> Image index </summary>
        public int Index { get; set; }
        
        /// <summary> Gallery image bounds </summary>
        public Rect GalleryBounds { get; set; }
        
        /// <summary> Gallery stripe image bounds </summary>
        public Rect StripeBounds { get; set; }

        public DelegateCommand NavigateToSingleImageViewCommand =>
            _navigateToSingleImageViewCommand ??
                (_navigateToSingleImageViewCommand = new DelegateCommand(NavigateToSingleImageViewExecute));

        /// <summary>
        /// The can-execute delegate is the model's CanNavigateToSingleImageView, which is evaluated
        /// each time the command is queried.
        /// </summary>
        public DelegateCommand SetCurrentImageCommand =>
            _setCurrentImageCommand ?? (_setCurrentImageCommand =
                new DelegateCommand(SetCurrentImageExecute, Model.CanNavigateToSingleImageView));

        public DelegateCommand SetSuperSelectCommand => _setSuperSelectCommand ??
                (_setSuperSelectCommand = new DelegateCommand(SetSuperSelectCommandExecute));

        public DelegateCommand SetMultiselectCommand => _setMultiselectCommand ??
                (_setMultiselectCommand = new DelegateCommand(SetMultiselectCommandExecute));

        public DelegateCommand SetMultiselectRangeCommand => _setMultiselectRangeCommand ??
                (_setMultiselectRangeCommand = new DelegateCommand(SetMultiselectRangeCommandExecute));

        public DelegateCommand SetMultiselectRightButtonCommand => _setMultiselectRightButtonCommand ??
                (_setMultiselectRightButtonCommand = new DelegateCommand(SetMultiselectRightButtonCommandExecute));

        private DelegateCommand _contextMenuOpenCommand;
        public DelegateCommand ContextMenuOpenCommand => _contextMenuOpenCommand ??
                (_contextMenuOpenCommand = new DelegateCommand(ContextMenuOpenCommandExecute));

        /// <summary> Gallery image model </summary>
        public IGalleryImageModel Model { get; }

        public GalleryImageAttributesViewModel AttributesViewModel { get; }

        /// <summary>
        /// Builds a new collection from the factory on every read.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> ImageContextMenuItems => GetContextMenuItems();

        /// <summary>
        /// Reads straight through to the model; SetSuperSelected raises this name after it changes
        /// the model.
        /// </summary>
        public bool IsSuperSelected => Model.IsSuperSelected;

        /// <summary>
        /// Null when there is no preview yet; UIPreviewUpdated raises this name so the view reads
        /// it again.
        /// </summary>
        public IImageControl Preview => Model?.PreviewImage?.Image;

        public bool AllowDrag => Model.AllowDrag;

        public bool IsVisible => Model.IsVisible;

        /// <summary> Image preview width </summary>
        public double PreviewWidth { get; set; }

        /// <summary> Image preview height </summary>
        public double PreviewHeight { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }
        /// <summary>
        /// Starts from the model in Init and is updated through AccessibilityChanged; it notifies
        /// only on an actual change.
        /// </summary>
        public bool IsAccessible
        {
            get => _isAccessible;
            set
            {
                if (value != _isAccessible)
                {
                    _isAccessible = value;
                    RaisePropertyChanged(nameof(IsAccessible));
                }
            }
        }

        public bool IsMultiSelected
        {
            get => _isMultiSelected;
            set
            {
                _isMultiSelected = value;
                RaisePropertyChanged(nameof(IsMultiSelected));
            }
        }

        public double StripePreviewWidth
        {
            get => _stripePreviewWidth;
            set
            {
                _stripePreviewWidth = value;
                RaisePropertyChanged(nameof(StripePreviewWidth));
            }
        }

        public double StripePreviewHeight
        {
            get => _stripePreviewHeight;
            set
            {
                _stripePreviewHeight = value;
                RaisePropertyChanged(nameof(StripePreviewHeight));
            }
        }

        public bool IsUserAttributesEnabled => Model.IsUserAttributesEnabled;

        /// <summary>
        /// Sets the local property first, which notifies the view, then copies it into the model;
        /// the attributes view model reads the model's value to route its rating and flag commands.
        /// </summary>
        public void SetIsMultiSelected(bool isMultiSelected)
        {
            IsMultiSelected = isMultiSelected;
            Model.IsMultiSelected = IsMultiSelected;
        }

        public void SetBehavior(IGalleryImageViewModelBehavior<GalleryImageViewModel> behavior)
        {
            _galleryImageViewModelBehavior = behavior;
        }
        public void SetUIBehavior(IGalleryImageViewModelUIBehavior behavior)
        {
            _galleryImageViewModelUIBehavior = behavior;
        }

        public GalleryImageViewModel(
            IDAMImageModel damImageModel,
            GalleryManager galleryManager,
            INodeManager nodeManager,
            IPreviewManager previewManager,
            PriorityQueuedTaskProvider priorityTaskProvider,
            IContextMenuItemsFactory menuItemsFactory,
            IGalleryImageViewModelUIBehavior uiBehavior,
            IDAMCommandMediatorContainer commandMediator,
            IRawJpgPairManager rawJpgPairManager)
        {
            // Passing this gives the model its callback target before the constructor finishes.
            Model = new GalleryImageModel(damImageModel, galleryManager, nodeManager, previewManager, priorityTaskProvider, this);
            // Must come after Model, because the attributes view model reads Model's DAM values in
            // its own Init.
            AttributesViewModel = new GalleryImageAttributesViewModel(Model, rawJpgPairManager, commandMediator);
            _menuItemsFactory = menuItemsFactory;
            _galleryImageViewModelUIBehavior = uiBehavior;
            // Reads Model, so it runs last.
            Init();
        }

        #region IDispose
        /// <summary>
        /// The explicit path disposes the children, then suppresses the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Once _disposed is set, further calls return at once. The behaviour references are
        /// cleared and the owned children disposed only on an explicit Dispose, not from the
        /// finalizer.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Because both behavior fields are used through ?., selection and aspect-ratio
            // callbacks that arrive after this point are ignored.
            if (disposing)
            {
                _galleryImageViewModelBehavior = null;
                _galleryImageViewModelUIBehavior = null;

                AttributesViewModel.Dispose();
                Model.Dispose();
            }



            _disposed = true;
        }

        ~GalleryImageViewModel()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Returns false for null or empty input without touching the model; otherwise compares
        /// using Model.Guid's Equals.
        /// </summary>
        public bool GuidEquals(string imageModelGuid)
        {
            return !string.IsNullOrEmpty(imageModelGuid) && Model.Guid.Equals(imageModelGuid);
        }

        /// <summary>
        /// Called for every image in a row when that row's delay timer elapses.
        /// </summary>
        public void BroughtIntoView() => AppearInVisibleRange();

        /// <summary>
        /// Called for every image in a row when that row leaves view.
        /// </summary>
        public void BroughtOutOfView() => DisappearFromVisibleRange();

        public void SetSuperSelected(bool isSuperSelected)
        {
            Model.SetSuperSelected(isSuperSelected);
            RaisePropertyChanged(nameof(IsSuperSelected));
        }

        public Task UpdateColorContextAsync()
        {
            return Model.UpdateColorContextAsync();
        }

        #region Init

        /// <summary>
        /// Init view-model
        /// </summary>
        private void Init()
        {
            _isAccessible = Model.IsPathAccessible;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get context menu items
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<ICommonMenuItem> GetContextMenuItems()
        {
            return new ObservableCollection<ICommonMenuItem>(_menuItemsFactory.GetContextMenuItems());
        }

        /// <summary>
        /// Execute command navigate to single image view
        /// </summary>
        private void NavigateToSingleImageViewExecute()
        {
            Model.NavigateToSingleImageDevelopView();
        }
        /// <summary>
        /// Execute command set current image
        /// </summary>
        private void SetCurrentImageExecute()
        {
            _galleryImageViewModelBehavior?.ImageSelected(this);
        }

        /// <summary>
        /// Same effect as SetCurrentImageCommand, but without its can-execute condition.
        /// </summary>
        private void SetSuperSelectCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageSelected(this);
        }

        /// <summary>
        /// Execute command set multiselect image
        /// </summary>
        private void SetMultiselectCommandExecute()
        {
            // Acts only while the left Ctrl key is held: an unselected image is added to the
            // multi-selection, and a selected one is removed unless it is super-selected. Without
            // Ctrl the command does nothing.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (!IsMultiSelected)
                {
                    _galleryImageViewModelBehavior?.ImageMultiSelected(this);
                }
                else
                {
                    if (!IsSuperSelected)
                    {
                        _galleryImageViewModelBehavior?.ImageUnselected(this);
                    }
                }
            }
        }

        private void SetMultiselectRightButtonCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageMultiSelectedRightButton(this);
        }

        private void SetMultiselectRangeCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageMultiSelectedRange(this);
        }

        /// <summary>
        /// Event appear image view-model in visible range
        /// </summary>
        public void AppearInVisibleRange()
        {
            Model?.NotifyImageVisible();
        }

        /// <summary>
        /// Event disappear image view-model from visible range
        /// </summary>
        public void DisappearFromVisibleRange()
        {
            Model?.NotifyImageHided();
        }
        #endregion

        #region IGalleryImageModelBehavior
        /// <summary>
        /// Explicit members, reachable only through IGalleryImageModelBehavior, the interface the
        /// model received in the constructor.
        /// </summary>
        void IGalleryImageModelBehavior.UIPreviewUpdated()
        {
            RaisePropertyChanged(nameof(Preview));
        }

        /// <summary>
        /// Selection changes started by the model go through the same behavior object as the click
        /// commands, with this view model as the argument.
        /// </summary>
        void IGalleryImageModelBehavior.ImageSelected()
        {
            _galleryImageViewModelBehavior?.ImageSelected(this);
        }

        void IGalleryImageModelBehavior.ImageMultiSelected()
        {
            _galleryImageViewModelBehavior?.ImageMultiSelected(this);
        }

        void IGalleryImageModelBehavior.ImageUnselected()
        {
            _galleryImageViewModelBehavior?.ImageUnselected(this);
        }

        void IGalleryImageModelBehavior.AspectRatioChanged()
        {
            _galleryImageViewModelUIBehavior?.UIAspectRatioChanged();
        }

        void IGalleryImageModelBehavior.AccessibilityChanged(bool accessibility)
        {
            IsAccessible = accessibility;
        }

        /// <summary>
        /// Attribute updates are passed on unchanged to the attributes view model, which refreshes
        /// its displayed values.
        /// </summary>
        void IGalleryImageModelBehavior.ImageStateChanged()
        {
            AttributesViewModel.OnImageStateChanged();
        }

        void IGalleryImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType)
        {
            AttributesViewModel.DamImageModelOnRawJpgTypeChanged(rawJpgType);
        }

        void IGalleryImageModelBehavior.RatingUpdated(int rating)
        {
            AttributesViewModel.OnRatingUpdated(rating);
        }

        void IGalleryImageModelBehavior.ColorUpdated(ImageColorType imageColorType)
        {
            AttributesViewModel.OnColorUpdated(imageColorType);
        }

        void IGalleryImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType)
        {
            AttributesViewModel.OnFlagUpdated(imageFlagType);
        }
        #endregion

        private void ContextMenuOpenCommandExecute()
        {
            // The returned task is handed to DontAwait rather than awaited, so opening the menu
            // does not wait for the analytics call.
            Analytics.SendAsync(AnalyticsEventsEnum.RightClick, null, "").DontAwait();
        }
    }
}
