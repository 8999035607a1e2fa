using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Core.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.CoreServices;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Managers;
using Common.Infrastructure.Services;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Gallery.MenuItems;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.MenuItems.GalleryOptions;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Gallery.VirtualCanvas;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Helpers;
using Luminar.DAM.Infrastructure.Interfaces;
using Prism.Commands;


namespace Luminar.DAM.Gallery.ViewModels;

/// <summary>
/// Gallery image view model
/// </summary>
public class GalleryImageViewModel :
    ObservableItem,
    IVirtualChild,
    IGalleryImageModelBehavior,
    IGalleryImageViewModel,
    IDisposable
{
    /// <summary> Indicates if this view model instance was disposed </summary>
    private volatile bool _disposed;

    /// <summary> Node Manager </summary>
    private readonly INodeManager _nodeManager;

    /// <summary> Context menu items factory </summary>
    private readonly IContextMenuItemsFactory _menuItemsFactory;

    /// <summary> Generative Tools Navigator </summary>
    private readonly IGenerativeToolsNavigator _generativeToolsNavigator;

    /// <summary> DAM Settings </summary>
    private readonly IDAMSettings _settings;

    /// <summary> Filter menu items collection </summary>
    private readonly IFilterMenuItemsCollection _filterMenuItems;

    /// <summary> IGalleryImageViewModelBehavior </summary>
    private IGalleryImageViewModelBehavior<IGalleryImageViewModel>? _galleryImageViewModelBehavior;

    /// <summary> Indicator of multi-selected state </summary>
    private bool _isMultiSelected;

    /// <summary> Preview Width </summary>
    private double _horizontalStripePreviewWidth;

    /// <summary> Preview Height </summary>
    private double _horizontalStripePreviewHeight;

    /// <summary> Tooltip text </summary>
    private string? _toolTipText;

    /// <summary> Indicates that preview update is in progress </summary>
    private bool _isPreviewUpdateInProgress;

    /// <summary> Accessibility flag </summary>
    private bool _isAccessible;

    private DelegateCommand? _navigateToSingleImageViewCommand;
    private DelegateCommand? _navigateToGenEraseCommand;
    private DelegateCommand? _navigateToGenSwapCommand;
    private DelegateCommand? _navigateToGenXpandCommand;
    private DelegateCommand? _setCurrentImageCommand;
    private DelegateCommand? _setSuperSelectCommand;
    private DelegateCommand? _setMultiselectCommand;
    private DelegateCommand? _setMultiselectRangeCommand;
    private DelegateCommand? _setMultiselectRightButtonCommand;
    private DelegateCommand? _contextMenuOpenCommand;

    /// <summary> Tooltip for the tutorial image </summary>
    private readonly string _tutorialToolTip = "Explore <AppName> with this sample photo".Translate();

    /// <summary> Image index </summary>
    public int Index { get; set; }

    /// <summary> Image Tab Info bounds in the scene </summary>
    public Rect GalleryBounds { get; set; }

    /// <summary> Info Stripe Bounds </summary>
    public Rect HorizontalStripeBounds { get; set; }

    /// <summary> Command NavigateToSingleImageViewCommand</summary>
    public DelegateCommand NavigateToSingleImageViewCommand =>
        _navigateToSingleImageViewCommand ??=
            new(NavigateToSingleImageViewExecute);

    /// <summary> Command NavigateToGenEraseCommand</summary>
    public DelegateCommand NavigateToGenEraseCommand =>
        _navigateToGenEraseCommand ??=
            new(NavigateToGenEraseViewExecute);

    /// <summary> Command NavigateToGenSwapCommand</summary>
    public DelegateCommand NavigateToGenSwapCommand =>
        _navigateToGenSwapCommand ??=
            new(NavigateToGenSwapViewExecute);

    /// <summary> Command NavigateToGenXpandCommand</summary>
    public DelegateCommand NavigateToGenXpandCommand =>
        _navigateToGenXpandCommand ??=
            new(NavigateToGenXpandViewExecute);

    /// <summary> Command SetCurrentImageCommand</summary>
    public DelegateCommand SetCurrentImageCommand =>
        _setCurrentImageCommand ??=
            new(StripeSetCurrentImageExecute, Model.CanNavigateToSingleImageView);

    /// <summary> Command SetSuperSelectCommand</summary>
    public DelegateCommand SetSuperSelectCommand =>
        _setSuperSelectCommand ??=
            new(SetSuperSelectCommandExecute);

    /// <summary> Command SetMultiselectCommand</summary>
    public DelegateCommand SetMultiselectCommand =>
        _setMultiselectCommand ??=
            new(SetMultiselectCommandExecute);

    /// <summary> Command SetMultiselectRangeCommand</summary>
    public DelegateCommand SetMultiselectRangeCommand =>
        _setMultiselectRangeCommand ??=
            new(SetMultiselectRangeCommandExecute);

    /// <summary> Command SetMultiselectRightButtonCommand</summary>
    public DelegateCommand SetMultiselectRightButtonCommand =>
        _setMultiselectRightButtonCommand ??=
            new(SetMultiselectRightButtonCommandExecute);

    /// <summary> ContextMenuOpen command</summary>
    public DelegateCommand ContextMenuOpenCommand =>
        _contextMenuOpenCommand ??=
            new(ContextMenuOpenCommandExecute);

    /// <summary> Accessibility state changed event </summary>
    public event Action? AccessibilityAltered;

    /// <summary>
    /// Gallery Image Model
    /// </summary>
    public IGalleryImageModel Model { get; }

    /// <summary>
    /// Image Attributes view model
    /// </summary>
    public GalleryImageAttributesViewModel AttributesViewModel { get; }

    /// <summary>
    /// Context menu items
    /// </summary>
    public ObservableCollection<ICommonMenuItem>? ImageContextMenuItems => GetContextMenuItems();

    /// <summary>
    /// Navigate to single image view callback
    /// </summary>
    public Action? NavigateToImage { get; set; }

    /// <summary>
    /// Navigate to gallery node
    /// </summary>
    public Action? NavigateToGallery { get; set; }

    /// <summary>
    /// Indicates if the item is a video
    /// </summary>
    public bool IsVideo => Model?.DamModel?.IsVideo ?? false;

    /// <summary>
    /// Video duration
    /// </summary>
    public TimeSpan Duration => Model?.DamModel?.VideoDuration ?? new TimeSpan();

    /// <summary>
    /// Whether the image is super selected
    /// </summary>
    public bool IsSuperSelected => Model.IsSuperSelected;

    /// <summary>
    /// Gets preview uniform image
    /// </summary>
    public IImageControl? Preview => ((IPreviewGalleryImageModel)Model)?.PreviewImage?.UniformImage;

    /// <summary>
    /// Image name
    /// </summary>
    public string? Name => Path.GetFileNameWithoutExtension(Model?.FileName);

    /// <summary>
    /// Defines if isRaw
    /// </summary>
    public bool IsRaw => Model?.DamModel?.IsRaw ?? false;

    /// <summary>
    /// Gets preview uniform to fill image
    /// </summary>
    public IImageControl? StripePreview => ((IPreviewGalleryImageModel)Model)?.PreviewImage?.UniformToFillImage;

    /// <summary>
    /// Gets the status of allowDrag
    /// </summary>
    public bool AllowDrag => Model.AllowDrag;

    /// <summary> Gets visibility flag </summary>
    public bool IsVisible => Model.IsVisible;

    /// <summary> Gets or sets preview width in the actual image </summary>
    public double PreviewWidth { get; set; }

    /// <summary> Gets or sets preview height in the actual image </summary>
    public double PreviewHeight { get; set; }

    /// <summary> Gets or sets horizontal offset for image and selections in the scene </summary>
    public double HorizontalOffset { get; set; }

    /// <summary> Gets or sets vertical offset for image and selections in the scene </summary>
    public double VerticalOffset { get; set; }

    /// <summary> Gets or sets container size  offset for image and selections in the scene </summary>
    public double ContainerSide { get; set; }

    /// <summary> Tooltip </summary>
    public string UnsupportedStateTooltipText => "Update Luminar Neo to import this photo".Translate();

    /// <summary>
    /// Accessibility flag. If the image is not accessible then it is shown as missing
    /// </summary>
    public bool IsAccessible
    {
        get => _isAccessible;
        set => SetProperty(ref _isAccessible, value);
    }

    /// <summary> Indicator of isMultiSelected state </summary>
    public bool IsMultiSelected
    {
        get => _isMultiSelected;
        set => SetProperty(ref _isMultiSelected, value);
    }

    /// <summary> Tooltip text </summary>
    public string? ToolTipText
    {
        get => _toolTipText;
        set => SetProperty(ref _toolTipText, value);
    }

    /// <summary>
    /// Gets preview width in the strip
    /// </summary>
    public double HorizontalStripePreviewWidth
    {
        get => _horizontalStripePreviewWidth;
        set => SetProperty(ref _horizontalStripePreviewWidth, value);
    }

    /// <summary>
    /// Gets preview height in the strip
    /// </summary>
    public double HorizontalStripePreviewHeight
    {
        get => _horizontalStripePreviewHeight;
        set => SetProperty(ref _horizontalStripePreviewHeight, value);
    }

    /// <summary> Indicates that preview update is in progress </summary>
    public bool IsPreviewUpdateInProgress
    {
        get => _isPreviewUpdateInProgress;
        set => SetProperty(ref _isPreviewUpdateInProgress, value);
    }

    /// <summary>
    /// Indicates if User Attributes are enabled
    /// </summary>
    public bool IsUserAttributesEnabled => Model.IsUserAttributesEnabled;

    /// <summary>
    /// Set is multi selected
    /// </summary>
    /// <param name="isMultiSelected">Is multi selected?</param>
    public void SetIsMultiSelected(bool isMultiSelected)
    {
        // The view-model flag is set first, and the model then receives the same value, so both
        // always hold the same state after this call.
        IsMultiSelected = isMultiSelected;
        Model.IsMultiSelected = IsMultiSelected;
    }

    /// <summary>
    /// Sets behavior interface to receive presenter notifications
    /// </summary>
    /// <param name="behavior">IGalleryImageViewModelBehavior</param>
    public void SetBehavior(IGalleryImageViewModelBehavior<IGalleryImageViewModel>? behavior)
    {
        _galleryImageViewModelBehavior = behavior;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="damImageModel">DAMImageModel</param>
    /// <param name="galleryManager">GalleryManager</param>
    /// <param name="nodeManager">Node Manager</param>
    /// <param name="imageAttributesManager">Image attributes manager</param>
    /// <param name="previewManager">Preview manager</param>
    /// <param name="commonPreviewTaskProvider">Common priority queued task provider for preview high priority tasks</param>
    /// <param name="generatingPreviewTaskProvider">Priority queued task provider for preview generation tasks</param>
    /// <param name="menuItemsFactory">DAMMenuItemsFactory</param>
    /// <param name="commandMediator">DAM command mediator container</param>
    /// <param name="rawJpgPairManager">RAW+JPG management service</param>
    /// <param name="navigationManager">Navigtion manager</param>
    /// <param name="generativeToolsNavigator">Generative Tools Navigator</param>
    /// <param name="settings">DAM Settings</param>
    /// <param name="filterMenuItems">Filter menu items collection</param>
    /// <param name="dispatcher">Dispatcher</param>
    public GalleryImageViewModel(IDAMImageModel damImageModel,
        GalleryManager galleryManager, INodeManager nodeManager, IImageImportingManager imageAttributesManager,
        IPreviewManager previewManager, PriorityQueuedTaskProvider commonPreviewTaskProvider,
        PriorityQueuedTaskProvider generatingPreviewTaskProvider,
        IContextMenuItemsFactory menuItemsFactory, IDAMCommandMediatorContainer commandMediator,
        IRawJpgPairManager rawJpgPairManager, INavigationManager navigationManager,
        IGenerativeToolsNavigator generativeToolsNavigator, IDAMSettings settings,
        IFilterMenuItemsCollection filterMenuItems, IDispatcher dispatcher)
    {
        // The model receives this instance as its IGalleryImageModelBehavior and calls back into
        // the explicit interface members below.
        Model = new GalleryImageModel(damImageModel, galleryManager, nodeManager, imageAttributesManager,
            previewManager, commonPreviewTaskProvider, generatingPreviewTaskProvider, this, navigationManager, dispatcher);

        // Built from Model, so it must come after the model is created.
        AttributesViewModel =
            new GalleryImageAttributesViewModel(Model, rawJpgPairManager, commandMediator);

        _nodeManager = nodeManager;
        _menuItemsFactory = menuItemsFactory;
        _generativeToolsNavigator = generativeToolsNavigator;
        _settings = settings;
        _filterMenuItems = filterMenuItems;
        // Both handlers are removed in Dispose(true). Without that, the DAM model would keep this
        // view model reachable.
        damImageModel.StartNavigateToImage += OnNavigateToImage;
        damImageModel.StartNavigateToGallery += OnNavigateToGallery;

        // Init reads Model and AttributesViewModel, so it must stay after both are created.
        Init();
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        // Finalization is suppressed because the managed cleanup above has already run.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose method
    /// </summary>
    /// <param name="disposing">Indicates that the instance is called from the dispose() method</param>
    public void Dispose(bool disposing)
    {
        // Repeated calls are no-ops. The flag is volatile so a finalizer-thread read sees a value
        // written on another thread.
        if (_disposed)
        {
            return;
        }

        // Only the explicit Dispose path clears the behavior, detaches the navigation handlers and
        // disposes the owned children. The finalizer path leaves them: the children may already be
        // finalized there, and the model has a finalizer of its own.
        if (disposing)
        {
            _galleryImageViewModelBehavior = null;
            IDAMImageModel? damImageModel = Model?.DamModel;
            if (damImageModel != null)
            {
                damImageModel.StartNavigateToImage -= OnNavigateToImage;
                damImageModel.StartNavigateToGallery -= OnNavigateToGallery;
            }

            // AttributesViewModel was built from Model, so it is disposed before the model it
            // depends on.
            AttributesViewModel.Dispose();
            Model.Dispose();
        }

        // The flag is set last. If either child Dispose throws, a later call will try again.
        _disposed = true;
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~GalleryImageViewModel()
    {
        // Passes false so the finalizer does not touch event subscriptions on other objects.
        Dispose(false);
    }

    /// <summary>
    /// Check image GUID equals Model GUID
    /// </summary>
    /// <param name="imageModelGuid">Image GUID to check</param>
    public bool GuidEquals(string imageModelGuid)
    {
        // Null or empty input returns false without comparing against Model.Guid.
        return !string.IsNullOrEmpty(imageModelGuid) && Model.Guid.Equals(imageModelGuid);
    }

    /// <summary>
    /// Brought into view
    /// </summary>
    public void BroughtIntoView()
    {
        // The virtual canvas calls this when the item enters the visible range, and it forwards to
        // the model's visibility notification.
        AppearInVisibleRange();
    }

    /// <summary>
    /// Brought out of view
    /// </summary>
    public void BroughtOutOfView()
    {
        // The counterpart of BroughtIntoView, called when the item leaves the visible range.
        DisappearFromVisibleRange();
    }

    /// <summary>
    /// Set super select
    /// </summary>
    public void SetSuperSelected(bool isSuperSelected)
    {
        Model.SetSuperSelected(isSuperSelected);
        // IsSuperSelected reads through to Model and has no setter here, so the change must be
        // raised by hand.
        RaisePropertyChanged(nameof(IsSuperSelected));
    }

    /// <summary>
    /// Update Color Context
    /// </summary>
    public Task UpdateColorContextAsync()
    {
        return Model.UpdateColorContextAsync();
    }

    /// <summary>
    /// Init
    /// </summary>
    private void Init()
    {
        // Writes the field directly, so no change notification is raised during construction.
        _isAccessible = Model.IsImageAccessible;
        // Tutorial images show a fixed translated hint instead of the file name.
        ToolTipText = AttributesViewModel.IsTutorial ? _tutorialToolTip : Model.FileName;
    }

    /// <summary>
    /// Get context menu items
    /// </summary>
    private ObservableCollection<ICommonMenuItem> GetContextMenuItems()
    {
        // A new collection is built on every read of ImageContextMenuItems, so each binding read
        // calls the factory again.
        return new ObservableCollection<ICommonMenuItem>(_menuItemsFactory.GetContextMenuItems());
    }

    /// <summary>
    /// NavigateToSingleImageView
    /// </summary>
    private void NavigateToSingleImageViewExecute()
    {
        Model.NavigateToSingleImageDevelopView();
    }

    /// <summary>
    /// NavigateToGenEraseViewExecute
    /// </summary>
    private void NavigateToGenEraseViewExecute()
    {
        // The returned task is not awaited, so the command returns before navigation completes.
        // Model?.DamModel may be passed as null.
        _generativeToolsNavigator.NavigateToGenerativeModeAsync(
            Model?.DamModel,
            NavigationToViewEnum.ObjectEraser);
    }

    /// <summary>
    /// NavigateToGenSwapViewExecute
    /// </summary>
    private void NavigateToGenSwapViewExecute()
    {
        // Same non-awaited pattern as the eraser navigation, but targeting the swap tool.
        _generativeToolsNavigator.NavigateToGenerativeModeAsync(
            Model?.DamModel,
            NavigationToViewEnum.GenerativeSwap);
    }

    /// <summary>
    /// NavigateToGenXpandViewExecute
    /// </summary>
    private void NavigateToGenXpandViewExecute()
    {
        // Unlike eraser and swap, expand navigation goes through the model instead of the
        // generative tools navigator.
        Model.NavigateToGenXpandView();
    }

    /// <summary>
    ///  SetCurrentImageCommand execute
    /// </summary>
    private void StripeSetCurrentImageExecute()
    {
        // The presenter is told about the selection before analytics are sent. With no behavior
        // set, only the analytics run.
        _galleryImageViewModelBehavior?.ImageSelected(this);
        Analytics.Send(AnalyticsEventsEnum.StripeImageDoubleClicked);
        SendCameraInfoAnalytics();
    }


    /// <summary>
    /// SetSuperSelectCommand execute
    /// </summary>
    private void SetSuperSelectCommandExecute()
    {
        _galleryImageViewModelBehavior?.ImageSelected(this);
    }

    /// <summary>
    /// SetMultiselectCommand execute
    /// </summary>
    private void SetMultiselectCommandExecute()
    {
        // Does nothing unless a Ctrl key is held at the moment the command runs.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            // Ctrl-click toggles: an item that is not yet multi-selected is added.
            if (!IsMultiSelected)
            {
                _galleryImageViewModelBehavior?.ImageMultiSelected(this);
            }
            else if (!IsSuperSelected)
            {
                _galleryImageViewModelBehavior?.ImageUnselected(this);
            }
        }
    }

    /// <summary>
    /// Handle OnNavigateToImage event
    /// </summary>
    private void OnNavigateToImage()
    {
        // Raised by the DAM model's StartNavigateToImage event. Camera analytics follow the
        // navigation callback.
        NavigateToImage?.Invoke();
        SendCameraInfoAnalytics();
    }

    private void SendCameraInfoAnalytics()
    {
        // When the DAM model or its attributes are null, no camera analytics event is sent.
        IImageAttributesModel? attributes = Model.DamModel?.ImageAttributesModel;

        if (attributes is not null)
        {
            Analytics.Send(AnalyticsEventsEnum.CameraInfoInSingleImageView,
                (attributes.CameraModel, attributes.LensPrettyName, Model.DamModel.IsRaw));
        }
    }

    /// <summary>
    /// Handle OnNavigateToGallery event
    /// </summary>
    public void OnNavigateToGallery()
    {
        // Public and raised by the DAM model's StartNavigateToGallery event. It does nothing when
        // no callback is assigned.
        NavigateToGallery?.Invoke();
    }

    /// <summary>
    /// SetMultiselectRightButtonCommand execute
    /// </summary>
    private void SetMultiselectRightButtonCommandExecute()
    {
        // Right-click selection is handled by the presenter. With no behavior set, the command
        // does nothing.
        _galleryImageViewModelBehavior?.ImageMultiSelectedRightButton(this);
    }
        
    /// <summary>
    /// SetMultiselectRangeCommand execute
    /// </summary>
    private void SetMultiselectRangeCommandExecute()
    {
        // Range selection is decided by the presenter from this item. With no behavior set, the
        // command does nothing.
        _galleryImageViewModelBehavior?.ImageMultiSelectedRange(this);
    }

    /// <summary> Appear in visible range </summary>
    public void AppearInVisibleRange()
    {
        // With a null model, nothing is notified when the item comes into view.
        Model?.NotifyImageVisible();
    }

    /// <summary> Disappear from visible range </summary>
    public void DisappearFromVisibleRange()
    {
        // With a null model, nothing is notified when the item leaves view.
        Model?.NotifyImageHidden();
    }

    #region IGalleryImageModelBehavior

    void IGalleryImageModelBehavior.UIPreviewUpdated()
    {
        // Preview and StripePreview are computed from Model and have no backing fields, so they
        // must be announced by hand whenever the model's preview changes.
        RaisePropertyChanged(nameof(Preview));
        RaisePropertyChanged(nameof(StripePreview));
        // The in-progress flag is cleared only once a preview actually exists. An update that
        // leaves Preview null keeps the flag set until a later update delivers an image.
        if (IsPreviewUpdateInProgress && Preview is not null)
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

    void IGalleryImageModelBehavior.AccessibilityChanged(bool accessibility)
    {
        // Takes the value supplied by the model, whereas AccessibilityUpdated re-reads it. In
        // both, listeners are notified only after IsAccessible holds the new value.
        IsAccessible = accessibility;
        AccessibilityAltered?.Invoke();
    }

    void IGalleryImageModelBehavior.AccessibilityUpdated()
    {
        // Re-reads accessibility from the model rather than trusting a passed value.
        IsAccessible = Model.IsImageAccessible;
        AccessibilityAltered?.Invoke();
    }

    /// <summary>
    /// Runs on every edit-state change. The folder view is refreshed only while an Edit filter is
    /// active, the app is in the gallery module, and the image's new state matches the selected
    /// subtype.
    /// </summary>
    void IGalleryImageModelBehavior.ImageStateChanged()
    {
        AttributesViewModel.OnImageStateChanged();
        bool isEditsFilter = _filterMenuItems.IsFilterBy(FilterTypeEnum.Edit);
        IDAMImageModel? damModel = Model.DamModel;
        if (isEditsFilter && damModel is not null)
        {
            bool isApplyFilter = _filterMenuItems.IsFilterBySubType(FilterTypeEnum.Edit, FilterTypeEnum.Applied);
            bool isOriginalFilter = _filterMenuItems.IsFilterBySubType(FilterTypeEnum.Edit, FilterTypeEnum.Original);
            // With both Original and Applied selected, every image passes the Edit filter whatever
            // its state, so a refresh would change nothing.
            if (isOriginalFilter && isApplyFilter)
            {
                return;
            }

            // Refresh is skipped outside the gallery module even when a matching filter is active.
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.GalleryView))
            {
                // An image that just returned to its original state is reflected in the view only
                // under the Original subtype. The Applied branch below covers the opposite change.
                if (isOriginalFilter && damModel.IsOriginalState)
                {
                    var currentNode = _nodeManager.CurrentNode;

                    if (currentNode is not null)
                    {
                        // The refresh task is not awaited, so this handler returns before the
                        // folder view is reloaded.
                        currentNode.RefreshCurrentNodeAsync().DontAwaitLogError();
                    }
                }
                else if (isApplyFilter && !damModel.IsOriginalState)
                {
                    var currentNode = _nodeManager.CurrentNode;

                    if (currentNode is not null)
                    {
                        currentNode.RefreshCurrentNodeAsync().DontAwaitLogError();
                    }
                }
            }
        }
    }

    void IGalleryImageModelBehavior.ImagePreviewUpdating(bool isUpdating)
    {
        // Bitwise & on two bools evaluates both sides. With preview animation disabled in
        // settings, the in-progress flag is never set, whatever isUpdating is.
        IsPreviewUpdateInProgress = _settings.GalleryPreviewAnimationEnabled & isUpdating;
    }

    void IGalleryImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType)
    {
        AttributesViewModel.DamImageModelOnRawJpgTypeChanged(rawJpgType);
    }

    void IGalleryImageModelBehavior.RatingUpdated(int rating)
    {
        // The attributes view is updated first, so its display is current even if no refresh
        // follows.
        AttributesViewModel.OnRatingUpdated(rating);

        // Any active Rating filter triggers a refresh, whatever the new rating value is. The
        // refresh is not awaited.
        if (_filterMenuItems.IsFilterBy(FilterTypeEnum.Rating))
        {
            var currentNode = _nodeManager.CurrentNode;

            if (currentNode is not null)
            {
                currentNode.RefreshCurrentNodeAsync().DontAwaitLogError();
            }
        }
    }

    void IGalleryImageModelBehavior.ColorUpdated(ImageColorType imageColorType)
    {
        AttributesViewModel.OnColorUpdated(imageColorType);
    }

    void IGalleryImageModelBehavior.UpdateImageAttributes()
    {
        AttributesViewModel.UpdateVirtualCopyAttributes();
    }

    void IGalleryImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType)
    {
        // Same ordering as rating: the attributes view is updated first.
        AttributesViewModel.OnFlagUpdated(imageFlagType);

        // Any active Flag filter triggers a refresh, whatever the new flag value is.
        if (_filterMenuItems.IsFilterBy(FilterTypeEnum.Flag))
        {
            var currentNode = _nodeManager.CurrentNode;

            if (currentNode is not null)
            {
                currentNode.RefreshCurrentNodeAsync().DontAwaitLogError();
            }
        }
    }
    #endregion

    /// <summary>
    /// ContextMenuOpenCommandExecute
    /// </summary>
    private void ContextMenuOpenCommandExecute()
    {
        // Only records the right-click. The menu contents come from ImageContextMenuItems.
        Analytics.Send(AnalyticsEventsEnum.ThumbnailRightClicked);
    }
}
