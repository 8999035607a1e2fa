/*
 * Wraps one gallery image for display and user interaction. The constructor builds a
 * GalleryImageModel and passes itself in as that model's behavior, so the model calls back through
 * the explicit IGalleryImageModelBehavior methods. Those callbacks raise property changes, update
 * AttributesViewModel, and refresh the current node when an active filter is affected. Selection
 * and multiselection commands go to an optional IGalleryImageViewModelBehavior set through
 * SetBehavior, which receives this instance; while none is set, those calls are skipped. Dispose
 * must be called explicitly to detach the three events subscribed on the DAM image model, because
 * the finalizer skips that work.
 */
using Common.Core.Tasks;
using Common.Core.UI.Item;
using Common.Enums.Analytics;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Log;
using Common.MVVM;
using Common.UI.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Gallery.VirtualCanvas;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.GalleryToolBars.ContextMenus;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Luminar.UI.ViewModels.BottomPanel
{
    public class GalleryImageViewModel : ObservableItem, IVirtualChild, IGalleryImageModelBehavior, IGalleryImageViewModel
    {
        /// <summary>
        /// Set only after cleanup finishes, so a second Dispose call, or the finalizer after
        /// Dispose, returns at once.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Raised after IsAccessible has been updated by either accessibility callback, so
        /// listeners read the new value.
        /// </summary>
        public event Action AccessibilityAltered;

        readonly INodeManager _nodeManager;
        readonly IContextMenuItemsFactory _menuItemsFactory;
        readonly IGenerativeToolsNavigator _generativeToolsNavigator;
        readonly IDAMSettings _settings;
        readonly IFilterMenuItemsCollection _filterMenuItems;
        /// <summary>
        /// Translated once per instance at field initialization; Init uses it in place of the file
        /// name for tutorial samples.
        /// </summary>
        readonly string _tutorialToolTip = TranslatorExtension.Translate("Explore <AppName> with this sample photo");

        /// <summary>
        /// Set by SetBehavior and cleared in Dispose; every use goes through ?. so a null behavior
        /// turns selection callbacks into no-ops.
        /// </summary>
        IGalleryImageViewModelBehavior<IGalleryImageViewModel> _galleryImageViewModelBehavior;

        bool _isMultiSelected;
        double _horizontalStripePreviewWidth;
        double _horizontalStripePreviewHeight;
        string _toolTipText;
        bool _isPreviewUpdateInProgress;
        bool _isAccessible;

        public int Index { get; set; }
        public IGalleryImageModel Model { get; }
        public Rect GalleryBounds { get; set; }
        public Rect HorizontalStripeBounds { get; set; }
        /// <summary>
        /// Explicit interface member, so the virtual canvas reads the horizontal stripe bounds
        /// under the name StripeBounds.
        /// </summary>
        Rect IVirtualChild.StripeBounds => HorizontalStripeBounds;

        public GalleryImageAttributesViewModel AttributesViewModel { get; }

        /// <summary>
        /// Builds a new collection on every read, so each binding or caller gets its own copy of
        /// the factory's current items.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> ImageContextMenuItems => GetContextMenuItems();

        /// <summary>
        /// Triggers navigation to the image
        /// </summary>
        public Action NavigateToImage { get; set; }

        /// <summary>
        /// Triggers navigation to the gallery
        /// </summary>
        public Action NavigateToGallery { get; set; }

        /// <summary>
        /// Returns false, not an exception, when Model or its DamModel is null.
        /// </summary>
        public bool IsVideo => Model?.DamModel?.IsVideo == true;
        /// <summary>
        /// Falls back to TimeSpan.Zero when no duration is available; OnVideoDurationChanged raises
        /// the change notification when the DAM model reports a new value.
        /// </summary>
        public TimeSpan Duration => Model?.DamModel?.VideoDuration ?? TimeSpan.Zero;
        /// <summary>
        /// Not stored here, so SetSuperSelected must raise the change itself after updating the
        /// model.
        /// </summary>
        public bool IsSuperSelected => Model.IsSuperSelected;

        /// <summary>
        /// Null until the model implements IPreviewGalleryImageModel and has a preview image;
        /// UIPreviewUpdated raises the notification for this and StripePreview.
        /// </summary>
        public IImageControl Preview => (Model as IPreviewGalleryImageModel)?.PreviewImage?.UniformImage;
        /// <summary>
        /// File name without its extension, e.g. "IMG_01.CR2" gives "IMG_01".
        /// </summary>
        public string Name => Path.GetFileNameWithoutExtension(Model?.FileName);
        public bool IsRaw => Model?.DamModel?.IsRaw == true;

        #region PreviewChanged events

        /// <summary>
        /// Uses the uniform-to-fill variant of the same preview, which suits the fixed-size cells
        /// of the horizontal stripe.
        /// </summary>
        public IImageControl StripePreview => (Model as IPreviewGalleryImageModel)?.PreviewImage?.UniformToFillImage;
        public bool AllowDrag => Model.AllowDrag;
        public bool IsVisible => Model.IsVisible;
        /// <summary>
        /// These layout values are plain auto-properties without change notification, so updates
        /// made after binding are not pushed to the view.
        /// </summary>
        public double PreviewWidth { get; set; }
        public double PreviewHeight { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public double ContainerSide { get; set; }

        public string UnsupportedStateTooltipText => TranslatorExtension.Translate("Update <AppName> to import this photo");
        /// <summary>
        /// Init writes the field directly, so the initial value raises no change; later values come
        /// from the two accessibility callbacks.
        /// </summary>
        public bool IsAccessible
        {
            get { return _isAccessible; }
            set { SetProperty(ref _isAccessible, value); }
        }

        public bool IsMultiSelected
        {
            get { return _isMultiSelected; }
            set { SetProperty(ref _isMultiSelected, value); }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set { SetProperty(ref _toolTipText, value); }
        }

        public double HorizontalStripePreviewWidth
        {
            get { return _horizontalStripePreviewWidth; }
            set { SetProperty(ref _horizontalStripePreviewWidth, value); }
        }

        public double HorizontalStripePreviewHeight
        {
            get { return _horizontalStripePreviewHeight; }
            set { SetProperty(ref _horizontalStripePreviewHeight, value); }
        }

        /// <summary>
        /// Turned on by ImagePreviewUpdating only when preview animation is enabled, and turned off
        /// by UIPreviewUpdated once a preview exists.
        /// </summary>
        public bool IsPreviewUpdateInProgress
        {
            get { return _isPreviewUpdateInProgress; }
            set { SetProperty(ref _isPreviewUpdateInProgress, value); }
        }

        public bool IsUserAttributesEnabled => Model.IsUserAttributesEnabled;
        #endregion

        /// <summary>
        /// Updates the bindable flag first, raising its change notification, then copies it to the
        /// model so both stay in agreement.
        /// </summary>
        public void SetIsMultiSelected(bool isMultiSelected)
        {
            IsMultiSelected = isMultiSelected;
            Model.IsMultiSelected = IsMultiSelected;
        }

        #region Commands
        DelegateCommand _navigateToSingleImageViewCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so the view
        /// always binds to the same instance.
        /// </summary>
        public DelegateCommand NavigateToSingleImageViewCommand =>
            _navigateToSingleImageViewCommand ?? (_navigateToSingleImageViewCommand = new DelegateCommand(NavigateToSingleImageViewExecute));

        DelegateCommand _navigateToGenEraseCommand;
        public DelegateCommand NavigateToGenEraseCommand =>
            _navigateToGenEraseCommand ?? (_navigateToGenEraseCommand = new DelegateCommand(NavigateToGenEraseViewExecute));

        DelegateCommand _navigateToGenSwapCommand;
        public DelegateCommand NavigateToGenSwapCommand =>
            _navigateToGenSwapCommand ?? (_navigateToGenSwapCommand = new DelegateCommand(NavigateToGenSwapViewExecute));

        DelegateCommand _navigateToGenXpandCommand;
        public DelegateCommand NavigateToGenXpandCommand =>
            _navigateToGenXpandCommand ?? (_navigateToGenXpandCommand = new DelegateCommand(NavigateToGenXpandViewExecute));

        private DelegateCommand _setCurrentImageCommand;
        /// <summary>
        /// Model.CanNavigateToSingleImageView serves as the can-execute check, so the stripe click
        /// is disabled when the model refuses single-image navigation.
        /// </summary>
        public DelegateCommand SetCurrentImageCommand =>
                _setCurrentImageCommand ?? (_setCurrentImageCommand = new DelegateCommand(StripeSetCurrentImageExecute, Model.CanNavigateToSingleImageView));

        private DelegateCommand _setSuperSelectCommand;
        public DelegateCommand SetSuperSelectCommand =>
            _setSuperSelectCommand ?? (_setSuperSelectCommand = new DelegateCommand(SetSuperSelectCommandExecute));

        private DelegateCommand _setMultiselectCommand;
        public DelegateCommand SetMultiselectCommand =>
                _setMultiselectCommand ?? (_setMultiselectCommand = new DelegateCommand(SetMultiselectCommandExecute));

        private DelegateCommand _setMultiselectRangeCommand;
        public DelegateCommand SetMultiselectRangeCommand =>
                _setMultiselectRangeCommand ?? (_setMultiselectRangeCommand = new DelegateCommand(SetMultiselectRangeCommandExecute));

        private DelegateCommand _setMultiselectRightButtonCommand;
        public DelegateCommand SetMultiselectRightButtonCommand =>
                _setMultiselectRightButtonCommand ?? (_setMultiselectRightButtonCommand = new DelegateCommand(SetMultiselectRightButtonCommandExecute));

        private DelegateCommand _contextMenuOpenCommand;
        public DelegateCommand ContextMenuOpenCommand =>
                _contextMenuOpenCommand ?? (_contextMenuOpenCommand = new DelegateCommand(ContextMenuOpenCommandExecute));

        DelegateCommand _navigateToDevelopViewCommand;
        public DelegateCommand NavigateToDevelopViewCommand =>
            _navigateToDevelopViewCommand ?? (_navigateToDevelopViewCommand = new DelegateCommand(NavigateToDevelopViewExecute));
        #endregion

        #region Construction
        /// <summary>
        /// Order matters here: Model is built first because AttributesViewModel takes it, and Init
        /// runs last because it reads both Model and AttributesViewModel.
        /// </summary>
        public GalleryImageViewModel(
            IDAMImageModel damImageModel, GalleryManager galleryManager,
            INodeManager nodeManager,
            IImageImportingManager imageAttributesManager, IPreviewManager previewManager,
            PriorityQueuedTaskProvider commonPreviewTaskProvider, PriorityQueuedTaskProvider generatingPreviewTaskProvider,
            IContextMenuItemsFactory menuItemsFactory, IDAMCommandMediatorContainer commandMediator,
            INavigationManager navigationManager,
            IGenerativeToolsNavigator generativeToolsNavigator,
            IDAMSettings settings,
            IFilterMenuItemsCollection filterMenuItems,
            IDispatcher dispatcher,
            IRightPanelNavigationModel rightPanelNavigationModel)
        {
            // Passing this makes the model's notifications arrive in the explicit
            // IGalleryImageModelBehavior methods below.
            Model = new GalleryImageModel(damImageModel, galleryManager, nodeManager,
                imageAttributesManager, previewManager, commonPreviewTaskProvider, generatingPreviewTaskProvider,
                this, navigationManager, dispatcher, rightPanelNavigationModel);

            AttributesViewModel = new GalleryImageAttributesViewModel(Model, commandMediator);
            _nodeManager = nodeManager;
            _menuItemsFactory = menuItemsFactory;
            _generativeToolsNavigator = generativeToolsNavigator;
            _settings = settings;
            _filterMenuItems = filterMenuItems;

            // These subscriptions keep this view model reachable from damImageModel until
            // Dispose(true) detaches them.
            damImageModel.StartNavigateToImage += OnNavigateToImage;
            damImageModel.StartNavigateToGallery += OnNavigateToGallery;
            damImageModel.VideoDurationChanged += OnVideoDurationChanged;
            Init();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Makes repeated calls no-ops.
            if (_disposed) return;

            // The event handlers are detached, the behavior is cleared and AttributesViewModel and
            // Model are disposed only on the explicit Dispose path, not on the finalizer thread.
            if (disposing)
            {
                _galleryImageViewModelBehavior = null;

                // Handlers are detached through Model.DamModel, and only when it is an
                // IDAMImageModel.
                if(Model?.DamModel is IDAMImageModel damImageModel)
                {
                    damImageModel.StartNavigateToImage -= OnNavigateToImage;
                    damImageModel.StartNavigateToGallery -= OnNavigateToGallery;
                    damImageModel.VideoDurationChanged -= OnVideoDurationChanged;
                }
                
                AttributesViewModel.Dispose();
                Model?.Dispose();
            }

            _disposed = true;
        }



        /// <summary>
        /// Reaches Dispose(false), which only marks the instance disposed.
        /// </summary>
        ~GalleryImageViewModel()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Null or empty input never matches and never touches Model.Guid; e.g. "" returns false.
        /// </summary>
        public bool GuidEquals(string imageModelGuid)
        {
            return !string.IsNullOrEmpty(imageModelGuid) && Model.Guid.Equals(imageModelGuid);
        }

        public void SetBehavior(IGalleryImageViewModelBehavior<IGalleryImageViewModel> behavior)
        {
            _galleryImageViewModelBehavior = behavior;
        }

        /// <summary>
        /// BroughtIntoView and BroughtOutOfView are aliases for the IVirtualChild visibility
        /// methods below.
        /// </summary>
        public void BroughtIntoView()
        {
            AppearInVisibleRange();
        }

        public void BroughtOutOfView()
        {
            DisappearFromVisibleRange();
        }

        /// <summary>
        /// The property reads Model, so the notification is raised only after the model has
        /// changed.
        /// </summary>
        public void SetSuperSelected(bool isSuperSelected)
        {
            Model.SetSuperSelected(isSuperSelected);
            RaisePropertyChanged(nameof(IsSuperSelected));
        }

        public Task UpdateColorContextAsync() => Model.UpdateColorContextAsync();

        #region Initialization
        void Init()
        {
            // Writes the field, not the property, so no PropertyChanged fires during construction.
            _isAccessible = Model.IsImageAccessible;
            // Tutorial sample images show the translated hint; all other images show their file
            // name.
            ToolTipText = AttributesViewModel.IsTutorial ? _tutorialToolTip : Model.FileName;
        }
        #endregion

        #region Commands' handlers
        private ObservableCollection<ICommonMenuItem> GetContextMenuItems()
        {
            return new ObservableCollection<ICommonMenuItem>(_menuItemsFactory.GetContextMenuItems());
        }

        private void NavigateToSingleImageViewExecute()
        {
            Model.NavigateToSingleImage();
        }
        /// <summary>
        /// Opens the develop view when the model allows it and otherwise falls back to the plain
        /// single-image view.
        /// </summary>
        private void NavigateToDevelopViewExecute()
        {
            if (Model.CanNavigateToDevelopView())
            {
                Model.NavigateToSingleImageDevelopView();
            }
            else
            {
                NavigateToSingleImageViewExecute();
            }
        }

        private void NavigateToGenEraseViewExecute()
        {
            // Erase and swap go through the generative tools navigator with the DAM model, which
            // may be null; the returned task is not awaited.
            _generativeToolsNavigator.NavigateToGenerativeModeAsync(Model?.DamModel, NavigationToViewEnum.GenErase);
        }

        private void NavigateToGenSwapViewExecute()
        {
            _generativeToolsNavigator.NavigateToGenerativeModeAsync(Model?.DamModel, NavigationToViewEnum.GenerativeSwap);
        }

        private void NavigateToGenXpandViewExecute()
        {
            // Unlike erase and swap, expand navigation is delegated to the model.
            Model.NavigateToGenXpandView();
        }

        /// <summary>
        /// Fires on a stripe click: it reports the selection to the behavior, then sends the
        /// selection event and the camera-info event.
        /// </summary>
        private void StripeSetCurrentImageExecute()
        {
            _galleryImageViewModelBehavior?.ImageSelected(this);
            Analytics.Send(AnalyticsEventsEnum.SelectedImages);
            SendCameraInfoAnalytics();
        }

        private void SetSuperSelectCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageSelected(this);
        }

        /// <summary>
        /// Acts only while either Ctrl key is held. An unselected image is added to the
        /// multiselection; a multiselected image is removed unless it is the super-selected one,
        /// which stays. Without Ctrl the click does nothing here.
        /// </summary>
        private void SetMultiselectCommandExecute()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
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

        /// <summary>
        /// Handler for the DAM model's StartNavigateToImage; it runs the assigned navigation
        /// action, then sends camera analytics.
        /// </summary>
        private void OnNavigateToImage()
        {
            NavigateToImage?.Invoke();
            SendCameraInfoAnalytics();
        }

        /// <summary>
        /// Sends the camera model, lens name and raw flag as one tuple, but only when image
        /// attributes are loaded.
        /// </summary>
        private void SendCameraInfoAnalytics()
        {
            if (Model.DamModel?.ImageAttributesModel != null)
            {
                Analytics.Send(AnalyticsEventsEnum.ImagePropertyGalleryOpen,
                    (Model.DamModel.ImageAttributesModel.CameraModel, Model.DamModel.ImageAttributesModel.LensPrettyName, Model.DamModel.IsRaw));
            }
        }

        public void OnNavigateToGallery()
        {
            NavigateToGallery?.Invoke();
        }

        /// <summary>
        /// Duration reads through to the DAM model, so only the notification is needed here.
        /// </summary>
        private void OnVideoDurationChanged() => RaisePropertyChanged(nameof(Duration));

        /// <summary>
        /// The right-button and range variants are forwarded unconditionally, leaving modifier-key
        /// handling to the behavior.
        /// </summary>
        private void SetMultiselectRightButtonCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageMultiSelectedRightButton(this);
        }

        private void SetMultiselectRangeCommandExecute()
        {
            _galleryImageViewModelBehavior?.ImageMultiSelectedRange(this);
        }
        #endregion

        #region IVirtualChild
        /// <summary>
        /// Visibility changes from the virtual canvas are passed to the model; ?. lets calls that
        /// arrive without a Model do nothing.
        /// </summary>
        public void AppearInVisibleRange()
        {
            Model?.NotifyImageVisible();
        }

        public void DisappearFromVisibleRange()
        {
            Model?.NotifyImageHidden();
        }
        #endregion

        #region IGalleryImageModelBehavior
        /// <summary>
        /// Raises both preview properties, then clears the in-progress flag only once the uniform
        /// preview exists, so the indicator stays on while Preview is still null.
        /// </summary>
        void IGalleryImageModelBehavior.UIPreviewUpdated()
        {
            RaisePropertyChanged(nameof(Preview));
            RaisePropertyChanged(nameof(StripePreview));
            if (IsPreviewUpdateInProgress && Preview != null)
            {
                IsPreviewUpdateInProgress = false;
            }
        }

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
        /// <summary>
        /// Takes the value pushed by the model, whereas AccessibilityUpdated below re-reads
        /// Model.IsImageAccessible.
        /// </summary>
        void IGalleryImageModelBehavior.AccessibilityChanged(bool accessibility)
        {
            IsAccessible = accessibility;
            AccessibilityAltered?.Invoke();
        }
        void IGalleryImageModelBehavior.AccessibilityUpdated()
        {
            IsAccessible = Model.IsImageAccessible;
            AccessibilityAltered?.Invoke();
        }

        /// <summary>
        /// After updating attributes, refreshes the current node when the raw+jpg filter is active
        /// with exactly one subtype and the image's original state now matches that subtype.
        /// </summary>
        void IGalleryImageModelBehavior.ImageStateChanged()
        {
            AttributesViewModel.OnImageStateChanged();
            
            // update raw+jpg
            var isFilterBy = _filterMenuItems.IsFilterBy(FilterTypeEnum.RawJpgPair);
            var damModel = Model.DamModel;
            if (isFilterBy && damModel != null)
            {
                var isFilterByRaw = _filterMenuItems.IsFilterBySubType(FilterTypeEnum.RawJpgPair, FilterTypeEnum.RawJpgTypeRaw);
                var isFilterByJpeg = _filterMenuItems.IsFilterBySubType(FilterTypeEnum.RawJpgPair, FilterTypeEnum.RawJpgTypeJpeg);
                // True when at most one subtype is selected. E.g. with only the Jpeg subtype on,
                // isFilterByJpeg is true and isFilterByRaw is false, so this branch runs; with
                // both on, nothing is refreshed.
                if (!isFilterByJpeg || !isFilterByRaw)
                {
                    // The refresh happens only while the Gallery module is current.
                    if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery))
                    {
                        if (isFilterByJpeg && damModel.IsOriginalState)
                        {
                            // The Jpeg filter refreshes for images in their original state, and
                            // the Raw filter for images that are not; the refresh task is started
                            // without being awaited.
                            _nodeManager.CurrentNode?.RefreshCurrentNodeAsync().DontAwaitLogError();
                        }
                        else if (isFilterByRaw && !damModel.IsOriginalState)
                        {
                            _nodeManager.CurrentNode?.RefreshCurrentNodeAsync().DontAwaitLogError();
                        }
                    }
                }
            }
        }

        void IGalleryImageModelBehavior.ImagePreviewUpdating(bool isUpdating)
        {
            // Non-short-circuit & on two bools: the result is true only when the animation setting
            // is enabled and an update is in progress.
            IsPreviewUpdateInProgress = _settings.GalleryPreviewAnimationEnabled & isUpdating;
        }

        void IGalleryImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType)
        {
        }


        /// <summary>
        /// Updates the rating display, then refreshes the current node only under an active rating
        /// filter, because the new rating can move the image in or out of the filtered set.
        /// </summary>
        void IGalleryImageModelBehavior.RatingUpdated(int rating)
        {
            AttributesViewModel.OnRatingUpdated(rating);

            if (_filterMenuItems.IsFilterBy(FilterTypeEnum.Rating))
            {
                _nodeManager.CurrentNode?.RefreshCurrentNodeAsync().DontAwaitLogError();
            }
        }
        void IGalleryImageModelBehavior.ColorUpdated(ImageColorType imageColorType)
        {
            AttributesViewModel.OnColorUpdated(imageColorType);
        }

        void IGalleryImageModelBehavior.UpdateRawJpgAndVirtualCopyAttributes()
        {
            AttributesViewModel.UpdateVirtualCopyAttributes();
        }
        /// <summary>
        /// Same pattern as ratings: update the flag display, and refresh the node only when a flag
        /// filter is active.
        /// </summary>
        void IGalleryImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType)
        {
            AttributesViewModel.OnFlagUpdated(imageFlagType);

            if (_filterMenuItems.IsFilterBy(FilterTypeEnum.Flag))
            {
                _nodeManager.CurrentNode?.RefreshCurrentNodeAsync().DontAwaitLogError();
            }
        }
        void IGalleryImageModelBehavior.UserAttributesUpdated()
        {
            AttributesViewModel.UpdateUserAttributes();
        }
        #endregion

        /// <summary>
        /// Opening the thumbnail context menu only sends an analytics event; the menu items come
        /// from ImageContextMenuItems.
        /// </summary>
        private void ContextMenuOpenCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.ThumbnailRightClickContextMenu);
        }
    }
}
