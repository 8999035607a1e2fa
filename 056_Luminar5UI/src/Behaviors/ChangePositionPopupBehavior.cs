/*
 * Positions a Popup under a child of its parent Grid, chosen by the name the onboarding view
 * model's current page gives, and keeps it there as the main window moves, resizes or changes DPI.
 * On load it subscribes to the view model's PageChanged, Closing and Open events, and opens at
 * once when a first launch is needed. A page change repositions a closed popup, or slides an open
 * one horizontally. Deactivating or minimizing the window hides an open popup and remembers that
 * it was open, so activation or restore reopens it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Common.MVVM.Helper;
using Luminar5.UI.ViewModels.Onboarding;
using Luminar5.UI.ViewModels.TopToolBar;
using Microsoft.Xaml.Behaviors;
using Common.Native.Models;
using System.Windows.Threading;

namespace Luminar5.UI.Behaviors;

public class ChangePositionPopupBehavior : Behavior<Popup>
{
    /// <summary>
    /// Duration in milliseconds of the horizontal slide in MoveAnimation.
    /// </summary>
    private const int _animationTime = 200;
    private Grid? _parent;
    private Window? _mainWindow;
    /// <summary>
    /// Set only when HidePopup closes an open popup; ShowPopup clears it, so activation or restore
    /// never opens a popup that was closed beforehand.
    /// </summary>
    private bool _isVisibleBeforeLostFocus = false;
    private FrameworkElement? _currentElement;
    private OnboardingViewModel? _onboardingViewModel;
    /// <summary>
    /// Last DpiScaleX received, compared on each DpiChanged to detect a scale change.
    /// </summary>
    private double _dpiOld = 96;

    protected override void OnAttached()
    {
        base.OnAttached();

        // The main window is captured once, and all six window subscriptions made here are removed
        // in OnDetaching.
        _mainWindow = Application.Current.MainWindow;

        _mainWindow.SizeChanged += OnMainWindowSizeChanged;
        _mainWindow.LocationChanged += OnWindowLocationChanged;
        _mainWindow.DpiChanged += OnDpiChanged;
        _mainWindow.Deactivated += OnWindowDeactivated;
        _mainWindow.Activated += OnWindowActivated;
        _mainWindow.StateChanged += OnWindowStateChanged;

        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.Opened += OnOpened;
    }

    private void OnWindowDeactivated(object sender, EventArgs e)
    {
        HidePopup();
    }

    private void OnWindowActivated(object sender, EventArgs e)
    {
        ShowPopup();
    }

    private void OnWindowStateChanged(object sender, EventArgs e)
    {
        // Minimizing hides and remembers the popup; any other state only reopens a popup that
        // HidePopup closed.
        if (_mainWindow!.WindowState == WindowState.Minimized)
        {
            HidePopup();
        }
        else
        {
            ShowPopup();
        }
    }

    private void ShowPopup()
    {
        if (_isVisibleBeforeLostFocus)
        {
            _isVisibleBeforeLostFocus = false;
            AssociatedObject.IsOpen = true;
        }
    }

    private void HidePopup()
    {
        if (AssociatedObject.IsOpen)
        {
            _isVisibleBeforeLostFocus = true;
            AssociatedObject.IsOpen = false;
        }
    }

    private void OnDpiChanged(object sender, DpiChangedEventArgs e)
    {
        if (AssociatedObject.IsOpen)
        {
            // On a scale change the popup is closed and reopened a second later. The delay runs on
            // a thread-pool thread, so OnOpen is marshalled back through the dispatcher before it
            // touches UI objects. The new scale is recorded even when the popup is closed.
            if (_dpiOld != e.NewDpi.DpiScaleX)
            {
                OnClosing();

                _ = Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(() => OnOpen());
                });
            }
        }

        _dpiOld = e.NewDpi.DpiScaleX;
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        SetPopupPosition();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The ??= assignments keep the first parent and view model found, because Loaded can fire
        // again when the popup is reloaded.
        _parent ??= AssociatedObject.Parent as Grid;

        _onboardingViewModel ??= (_parent!.DataContext as TopToolbarViewModel)!.OnboardingViewModel;

        if (_onboardingViewModel is not null)
        {
            _onboardingViewModel.PageChanged += OnPageChanged;
            _onboardingViewModel.Closing += OnClosing;
            _onboardingViewModel.Open += OnOpen;

            if (_onboardingViewModel.IsNeedFirstLaunch)
            {
                OnOpen();
            }
        }
    }

    private void OnPageChanged()
    {
        var name = _onboardingViewModel?.CurrentPage?.NameUIElement;
        _currentElement = _parent is not null && !string.IsNullOrEmpty(name)
            ? UIHelper.FindChild(_parent, name)
            : null;

        // A closed popup only gets its offsets set for its next opening; an open one slides to the
        // new spot.
        if (!AssociatedObject.IsOpen)
        {
            SetProperty();
        }
        else
        {
            MoveAnimation();
        }
    }

    private void OnClosing()
    {
        AssociatedObject.IsOpen = false;
    }

    private void OnOpen()
    {
        InitPopup();
        AssociatedObject.IsOpen = true;
    }

    private void OnWindowLocationChanged(object? sender, EventArgs e)
    {
        SetPopupPosition();
    }

    private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        SetPopupPosition();
    }

    private void SetPopupPosition()
    {
        if (AssociatedObject.IsOpen)
        {
            SetProperty();
        }
    }

    private void SetProperty()
    {
        var newPopupPosition = CalculateNewPopupPosition();

        // When no target element is found, the position is (0,0), which passes this check; only
        // negative results leave the offsets unchanged. SetCurrentValue changes the value without
        // replacing a binding or local value.
        if (newPopupPosition.X >= 0d && newPopupPosition.Y >= 0d)
        {
            AssociatedObject.SetCurrentValue(Popup.HorizontalOffsetProperty, newPopupPosition.X);
            AssociatedObject.SetCurrentValue(Popup.VerticalOffsetProperty, newPopupPosition.Y);
        }
    }

    private void InitPopup()
    {
        var name = _onboardingViewModel?.CurrentPage?.NameUIElement;
        _currentElement = _parent is not null && !string.IsNullOrEmpty(name)
            ? UIHelper.FindChild(_parent, name)
            : null;

        SetProperty();
    }

    /// <summary>
    /// Screen points are in physical pixels, so the popup width is scaled by the monitor factor
    /// before centring and the result is divided back to device-independent offsets. Example with
    /// factor 1.5, target left edge at screen X 600, target width 40 and popup width 200: x = 600 −
    /// (200 − 40) × 1.5 / 2 = 480, giving offset 320. The vertical offset is the parent Grid's
    /// bottom edge.
    /// </summary>
    private Point CalculateNewPopupPosition()
    {
        Point newPopupPosition = new(0, 0);

        if (_currentElement is not null)
        {
            double monitorDpiScalingFactor = MonitorInfo.Dpi / MonitorInfo.DefaultDpi;
            Point parentBottomLeft = _parent!.PointToScreen(new Point(0, _parent.ActualHeight));
            Point mainRightTop = _mainWindow!.PointToScreen(new Point(_mainWindow.ActualWidth, 0));
            Point iconCenter = _currentElement!.PointToScreen(new());

            double x = iconCenter.X - (AssociatedObject.Width - _currentElement.ActualWidth) * monitorDpiScalingFactor / 2;

            // A popup that would pass the main window's right edge is pulled back to end 5 pixels
            // inside it. Example: right edge 1000, scaled width 300, x 800 gives 1100 > 1000, so x
            // = 695.
            if (x + (AssociatedObject.Width * monitorDpiScalingFactor) > mainRightTop.X)
            {
                x = mainRightTop.X - (AssociatedObject.Width * monitorDpiScalingFactor) - 5;
            }

            newPopupPosition = new Point(x / monitorDpiScalingFactor, parentBottomLeft.Y / monitorDpiScalingFactor);
        }

        return newPopupPosition;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (_mainWindow is not null)
        {
            _mainWindow.SizeChanged -= OnMainWindowSizeChanged;
            _mainWindow.LocationChanged -= OnWindowLocationChanged;
            _mainWindow.DpiChanged -= OnDpiChanged;
            _mainWindow.Deactivated -= OnWindowDeactivated;
            _mainWindow.Activated -= OnWindowActivated;
            _mainWindow.StateChanged -= OnWindowStateChanged;
        }

        if (AssociatedObject is not null)
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Opened -= OnOpened;
        }
    }

    private void MoveAnimation()
    {
        var newPopupPosition = CalculateNewPopupPosition();
        // Only HorizontalOffset is animated; the vertical offset keeps its earlier value.
        Storyboard storyboard = new();
        TimeSpan duration = TimeSpan.FromMilliseconds(_animationTime);

        var animation = new DoubleAnimation()
        {
            From = AssociatedObject.HorizontalOffset,
            To = newPopupPosition.X,
            Duration = new Duration(duration)
        };

        Storyboard.SetTarget(animation, AssociatedObject);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Popup.HorizontalOffsetProperty));
        storyboard.Children.Add(animation);

        // On completion, the final value is written as the current value and the held animation is
        // cleared, so later SetCurrentValue calls take effect. SetPopupPosition then corrects for
        // any window movement during the slide.
        storyboard.Completed += (sender, args) =>
        {
            storyboard.Children.Remove(animation);
            AssociatedObject.SetCurrentValue(Popup.HorizontalOffsetProperty, newPopupPosition.X);
            AssociatedObject.BeginAnimation(Popup.HorizontalOffsetProperty, null);
            SetPopupPosition();
        };

        storyboard.Begin();
    }
}
