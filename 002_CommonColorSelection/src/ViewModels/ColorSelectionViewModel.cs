/*
 * Connects the color selection view to its model, picker popup and image view. Entering the view
 * creates the picker view model once, subscribes to model and settings events, navigates the model
 * and settings, and loads color selection control settings into the image view. It also hooks
 * mouse enter and leave on the images splitter to show or hide the picker popup. A click on the
 * image is converted from control coordinates to an image pixel, adjusted for flip and rotation,
 * and passed to the model as the selection point. Leaving removes these subscriptions, so
 * OnNavigateTo must run before OnNavigateFrom.
 */
using System.Windows;
using System.Windows.Input;
using Common.ColorSelection.Models;
using Common.Core;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageView.Models;
using Common.Core.Models.Picker;
using Common.GLImageView.ViewModels;
using Common.ImageView.UserControls;
using Common.Infrastructure.Enums;
using Common.ImageProcessing.Primitives;
using Common.MVVM;
using Common.MVVM.Helper;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Unity;

namespace Common.ColorSelection.ViewModels;

public class ColorSelectionViewModel : ObservableItem, INavigateAwareExtended
{
    /// <summary>
    /// Popup offsets passed to the picker view model; its constructor takes the horizontal shift
    /// before the vertical one.
    /// </summary>
    private const double PopupVerticalShift = -10.0;
    private const double PopupHorizontalShift = -15.0;

    private readonly IImageViewModel _imageViewModel;
    private readonly IEventAggregator _eventAggregator;
    private IPickerViewModel _pickerViewModel;
    private FrameworkElement _imagesSplitterControl;

    private bool _isInitialTextVisible;
    private double _imageControlWidth;
    private double _imageControlHeight;

    private Size _innerControlSize;
    private Size _outerControlSize;
    private Size _screenImageSize;
    private IImageView _imageView;

    private DelegateCommand<MouseButtonEventArgs> _pointSelectedCommand;
    private DelegateCommand<MouseEventArgs> _mouseMoveCommand;

    /// <summary>
    /// Filled by Unity property injection after construction (see ColorSelectionView), so these are
    /// used from OnNavigateTo on, not in the constructor.
    /// </summary>
    [Dependency]
    public ColorSelectionSettingsViewModel SettingsViewModel { get; set; }
    [Dependency]
    public PickerModel PickerModel { get; set; }
    [Dependency]
    public IColorSelectionModel Model { get; set; }
    [Dependency]
    public IRenderManager RenderManager { get; set; }

    public IPickerViewModel PickerViewModel
    {
        get => _pickerViewModel;
        set => SetProperty(ref _pickerViewModel, value);
    }

    public bool IsInitialTextVisible
    {
        get => _isInitialTextVisible;
        set => SetProperty(ref _isInitialTextVisible, value);
    }

    public Size InnerControlSize
    {
        get => _innerControlSize;
        set => SetProperty(ref _innerControlSize, value);
    }

    public Size OuterControlSize
    {
        get => _outerControlSize;
        set => SetProperty(ref _outerControlSize, value);
    }

    public Size ScreenImageSize
    {
        get => _screenImageSize;
        set => SetProperty(ref _screenImageSize, value);
    }

    public double ImageControlWidth
    {
        get => _imageControlWidth;
        set => SetProperty(ref _imageControlWidth, value);
    }

    public double ImageControlHeight
    {
        get => _imageControlHeight;
        set => SetProperty(ref _imageControlHeight, value);
    }

    public IImageView ImageView
    {
        get => _imageView;
        set => SetProperty(ref _imageView, value);
    }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public DelegateCommand<MouseButtonEventArgs> PointSelectedCommand => _pointSelectedCommand
        ??= new DelegateCommand<MouseButtonEventArgs>(PointSelectedCommandExecute);

    public DelegateCommand<MouseEventArgs> MouseMoveCommand => _mouseMoveCommand
        ??= new DelegateCommand<MouseEventArgs>(MouseMoveCommandExecute);

    public ColorSelectionViewModel(IImageView imageView, IEventAggregator eventAggregator)
    {
        ImageView = imageView;
        _eventAggregator = eventAggregator;
        _imageViewModel = imageView.ViewModel;
    }

    public void OnNavigateTo()
    {
        // The picker view model is kept across visits; only the first entry creates it.
        if (_pickerViewModel is null)
        {
            PickerViewModel = new PickerViewModel(PickerModel, _eventAggregator, PopupHorizontalShift, PopupVerticalShift);
        }

        SettingsViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
        Model.ImageSizeChanged += UpdateControlSize;
        Model.InitialTextVisibilityChanged += OnTextVisibilityChanged;

        Model.OnNavigateTo();
        SettingsViewModel.OnNavigateTo();
        _pickerViewModel.NavigateTo();

        _imageViewModel.LoadControlSettings(CreateControlSettings());
        // The size is read from the model after it has navigated.
        UpdateControlSize(Model.GetImageSize());

        // Stored so OnNavigateFrom can detach the handlers from the same control.
        _imagesSplitterControl = UIHelper.FindChild<ImagesSplitter>(ImageView as System.Windows.Controls.ContentControl);
        _imagesSplitterControl.MouseEnter += OnMouseEnter;
        _imagesSplitterControl.MouseLeave += OnMouseLeave;
    }

    private void OnTextVisibilityChanged(bool isVisible)
    {
        IsInitialTextVisible = isVisible;
    }

    public void OnNavigateFrom(NavigationToViewEnum destinationMode)
    {
        Model.OnNavigateFrom(destinationMode);
        SettingsViewModel.OnNavigateFrom();
        _imageViewModel.ResetControlSettings();

        // Handlers are removed here so repeated visits do not attach duplicates to the model,
        // settings and splitter.
        Model.ImageSizeChanged -= UpdateControlSize;
        Model.InitialTextVisibilityChanged -= OnTextVisibilityChanged;
        _imagesSplitterControl.MouseLeave -= OnMouseLeave;
        _imagesSplitterControl.MouseEnter -= OnMouseEnter;
        SettingsViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
        _imageViewModel.PartImageZoom = null;
    }

    private IControlSettings CreateControlSettings()
    {
        // Picker cursor, quick compare allowed, split compare not allowed.
        return new ControlSettings(new ColorSelectionPickerCursor())
        {
            ControlType = NavigationToViewEnum.ColorSelection,
            IsCanQuickCompare = true,
            IsCanSplitCompare = false
        };
    }

    private void OnMaskVisibilityChanged(bool isMaskVisible)
    {
        _imageViewModel.IsMaskVisible = isMaskVisible;
    }

    private void UpdateControlSize(Size size)
    {
        ImageControlHeight = size.Height;
        ImageControlWidth = size.Width;
    }

    private void OnMouseLeave(object sender, MouseEventArgs e)
    {
        // Leaving the image hides the popup and stops its updates; entering restarts them in the
        // opposite order.
        _pickerViewModel.HidePopup();
        _pickerViewModel.StopUpdate();
    }

    private void OnMouseEnter(object sender, MouseEventArgs e)
    {
        _pickerViewModel.StartUpdate();
        _pickerViewModel.ShowPopup();
    }

    private void MouseMoveCommandExecute(MouseEventArgs args)
    {
        _pickerViewModel.UpdatePickerPosition(args);
    }

    private void PointSelectedCommandExecute(MouseButtonEventArgs args)
    {
        // A click already handled elsewhere is ignored.
        if (!args.Handled)
        {
            var image = UIHelper.FindChild<System.Windows.Controls.Image>(ImageView as System.Windows.Controls.ContentControl);
            // Nothing happens if no Image child is found or the render manager has no image state
            // yet.
            if (image is not null && RenderManager.ImageState is not null)
            {
                // The click position relative to the Image control becomes a pixel in image
                // coordinates, then GetFlipRotatePixel maps it for the current flip and rotation
                // before the model reads its color.
                Point point = args.GetPosition(image);
                IntPoint imagePoint = RenderManager.ImageState.GetImagePointInPixel(point);
                IntPoint actualPoint = RenderManager.ImageState.GetFlipRotatePixel(imagePoint);
                Model.SetColorSelectionPoint(actualPoint);
            }
        }
    }
}
