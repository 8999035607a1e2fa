/*
 * Drives the smart-object masking screen over the shared image view. It gives the image view model
 * a control setup for this mode, relays mask visibility from the settings panel, and exposes the
 * mouse commands the view fires. The masking model is resolved from the IoC container, while the
 * settings view model comes from the caller. OnNavigateTo and OnNavigateFrom must run in pairs:
 * the first subscribes to MaskVisibilityChanged, loads the control settings and forwards
 * navigation to the model and panel. The second undoes each of these steps and clears the partial
 * zoom. Click and hover commands are disabled while Space is held.
 */
using System.Windows;
using System.Windows.Input;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces.ImageView.Common;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Common.SmartObjectBrush.Models;
using MiplWrapper;
using Prism.Commands;
using Unity;

namespace Common.SmartObjectBrush.ViewModels;

public partial class SmartObjectMaskingViewModel : ObservableItem, INavigateAwareExtended
{
    #region Fields

    private readonly IRenderManager _renderManager;

    #endregion

    #region Private Fields

    private DelegateCommand<MouseButtonEventArgs> _pointSelectedCommand;
    private DelegateCommand<MouseEventArgs> _previewCommand;
    private DelegateCommand _cancelPreviewCommand;
    private SmartObjectMaskingSettingsViewModel _settingsViewModel;
    private ISmartObjectMaskingModel _smartObjectMaskingModel;
    private IImageView _imageView;
    private IImageViewModel _imageViewModel;

    #endregion

    public SmartObjectMaskingViewModel(
        IRenderManager renderManager,
        IImageView imageView,
        SmartObjectMaskingSettingsViewModel settingsViewModel)
    {
        ImageView = imageView.OrThrowIfNull(nameof(imageView));
        _imageViewModel = imageView.ViewModel;
        // Resolved by interface, so whether this is the same instance the settings view model
        // received depends on the container registration.
        _smartObjectMaskingModel = IOContainer.Instance.Resolve<ISmartObjectMaskingModel>();
        _renderManager = renderManager;
        _settingsViewModel = settingsViewModel;
    }

    #region Public Properties

    public IImageView ImageView
    {
        get => _imageView;
        set
        {
            // Assigning the same view again raises no notification.
            if (_imageView != value)
            {
                _imageView = value;
                RaisePropertyChanged(nameof(ImageView));
            }
        }
    }

    /// <summary>
    /// Each command is built on first access and then reused, so every mouse handler in the view
    /// reaches the same instance.
    /// </summary>
    public DelegateCommand<MouseButtonEventArgs> PointSelectedCommand =>
        _pointSelectedCommand ??= new DelegateCommand<MouseButtonEventArgs>(PointSelectedCommandExecute, PointSelectionCanExecute);

    public DelegateCommand<MouseEventArgs> PreviewCommand =>
        _previewCommand ??= new DelegateCommand<MouseEventArgs>(PreviewCommandExecute, PreviewOnHoverCanExecute);

    public DelegateCommand CancelPreviewCommand => _cancelPreviewCommand ??= new DelegateCommand(CancelPreviewCommandExecute);

    #endregion

    #region Public Methods

    public void OnNavigateTo()
    {
        _settingsViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
        // The image view switches to this mode's control settings, including the panel's selection
        // cursor, before the model and panel are told of navigation.
        _imageViewModel.LoadControlSettings(CreateControlSettings());
        _smartObjectMaskingModel.OnNavigateTo();
        _settingsViewModel.OnNavigateTo();
    }

    public void OnNavigateFrom(Common.Infrastructure.Enums.NavigationToViewEnum destinationMode)
    {
        _smartObjectMaskingModel.OnNavigateFrom(destinationMode);
        _settingsViewModel.OnNavigateFrom();
        _imageViewModel.ResetControlSettings();
        _settingsViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
        // Clearing the partial zoom keeps a zoom region set in this mode from carrying over to the
        // destination view.
        _imageViewModel.PartImageZoom = null;
    }

    #endregion

    #region Private Methods

    private IControlSettings CreateControlSettings()
    {
        // The null-conditional passes a null cursor if no settings view model is held. Quick
        // compare is on, split compare is off, and the image opens fitted to the window.
        return new Common.ImageView.Models.ControlSettings(_settingsViewModel?.GetCursor())
        {
            ControlType = Common.Infrastructure.Enums.NavigationToViewEnum.SmartObjectMaskingSettingsView,
            IsCanQuickCompare = true,
            IsCanSplitCompare = false,
            StartZoomMode = Common.Infrastructure.Enums.ZoomModeEnum.FitWindow
        };
    }

    private void CancelPreviewCommandExecute()
    {
        _smartObjectMaskingModel.CancelPreview();
    }

    /// <summary>
    /// While Space is down, the click is refused; the view checks this before each execute.
    /// </summary>
    private bool PointSelectionCanExecute(MouseButtonEventArgs args)
    {
        return !IsSpacePressed();
    }

    private bool PreviewOnHoverCanExecute(MouseEventArgs args)
    {
        return !IsSpacePressed();
    }

    private void OnMaskVisibilityChanged(bool isMaskVisible)
    {
        // Forwarded so the image view shows or hides the mask overlay in step with the panel's
        // toggle.
        _imageViewModel.IsMaskVisible = isMaskVisible;
    }

    private bool IsSpacePressed()
    {
        // Reads live keyboard state when called; the mouse event args passed to the can-execute
        // methods are ignored.
        return Keyboard.IsKeyDown(Key.Space);
    }

    #endregion
}
