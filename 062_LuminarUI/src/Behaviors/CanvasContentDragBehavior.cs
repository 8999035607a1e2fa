/*
 * Lets the user drag an element on its parent Canvas by pressing on a child named "Header", moving
 * Canvas.Left/Top by the mouse delta measured in the parent's coordinates. Setup happens on
 * Loaded: it subscribes to the header's mouse events, subscribes to the parent's SizeChanged and
 * finds a CanvasContentPositionBehavior on the same element. While dragging, the position is
 * clamped to the parent's raw edges and the relative position is pushed into that sibling
 * behavior. On mouse-up or lost capture, the element slides into a zone inset by SafeMargin and
 * the final relative position is reported through DragCompletedCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors;

/// <summary>
/// Allows dragging the host content via its Header zone within the canvas.
/// On release, it snaps back to the nearest safe position within the container edges if it was pushed out of bounds.
/// </summary>
public class CanvasContentDragBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Only the release snap uses this inset. Live dragging clamps to the raw edges at 0, so an
    /// element dropped inside this band slides inward on release.
    /// </summary>
    private const double SafeMargin = 8;
    private const double AnimationDurationMsec = 300;
    /// <summary>
    /// Resolved with FindName on the associated element. If nothing by this name is found, no
    /// handlers are attached and the behavior does nothing.
    /// </summary>
    private const string DragZoneName = "Header";

    #region Dependency Properties

    /// <summary>
    /// Executed when the drag completes; parameter is <see cref="Point"/> holding the new relative (X, Y) position (0..1).
    /// </summary>
    public static readonly DependencyProperty DragCompletedCommandProperty =
        DependencyProperty.Register(nameof(DragCompletedCommand), typeof(ICommand), typeof(CanvasContentDragBehavior));

    /// <summary>
    /// Executed only from SavePosition, and only when a CanvasContentPositionBehavior was found,
    /// because the reported point is read from that behavior.
    /// </summary>
    public ICommand DragCompletedCommand
    {
        get => (ICommand)GetValue(DragCompletedCommandProperty);
        set => SetValue(DragCompletedCommandProperty, value);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Guards EndDrag. Mouse-up and lost capture can both arrive for one drag, and the snap must
    /// run only once.
    /// </summary>
    private bool _isDragging;
    /// <summary>
    /// Mouse position at press time, in container coordinates. Each move computes its delta from
    /// this point rather than from the previous move.
    /// </summary>
    private Point _startMouse;
    /// <summary>
    /// Canvas position at press time. Unset (NaN) coordinates are replaced with 0.
    /// </summary>
    private Point _startPosition;
    private FrameworkElement _container;
    private FrameworkElement _header;
    private CanvasContentPositionBehavior _positionBehavior;
    /// <summary>
    /// One easing instance is shared by the horizontal and vertical snap animations.
    /// </summary>
    private readonly CubicEase _easeOut = new() { EasingMode = EasingMode.EaseOut };

    #endregion

    #region Lifecycle

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += OnLoaded;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        // Either reference may be null if Loaded never ran or no header was found, so each one is
        // checked before unsubscribing.
        CleanupDetachedElements();
    }

    private void CleanupDetachedElements()
    {
        // unsubscribe Header
        if (_header != null)
        {
            _header.MouseLeftButtonDown -= OnMouseDown;
            _header.MouseMove -= OnMouseMove;
            _header.MouseLeftButtonUp -= OnMouseUp;
            _header.LostMouseCapture -= OnLostCapture;
        }

        // unsubscribe Container
        if (_container != null)
        {
            _container.SizeChanged -= OnContainerSizeChanged;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _header = AssociatedObject.FindName(DragZoneName) as FrameworkElement;
        // Without a header, the container and the position behavior are never looked up. Every
        // later method then returns early on the null container.
        if (_header == null) return;

        _header.MouseLeftButtonDown += OnMouseDown;
        _header.MouseMove += OnMouseMove;
        _header.MouseLeftButtonUp += OnMouseUp;
        _header.LostMouseCapture += OnLostCapture;

        // Container = visual parent (typically Canvas)
        _container = VisualTreeHelper.GetParent(AssociatedObject) as FrameworkElement;

        // Reference to CanvasContentPositionBehavior
        _positionBehavior = Interaction.GetBehaviors(AssociatedObject)
            .OfType<CanvasContentPositionBehavior>()
            .FirstOrDefault();

        if (_container != null)
        {
            _container.SizeChanged += OnContainerSizeChanged;
        }
    }

    private void OnContainerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // A container resize only applies the hard 0..max clamp. It neither applies the SafeMargin
        // snap nor updates the relative position.
        ClampToBounds();
    }

    #endregion

    #region Mouse Handling

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Without a parent element, no drag starts and the mouse is not captured.
        if (_container == null) return;

        // Deactivate animation if running
        AssociatedObject.BeginAnimation(Canvas.LeftProperty, null);
        // Removing the animations on both axes drops any HoldEnd value from an unfinished snap.
        // Otherwise the held value would keep overriding the SetLeft/SetTop calls made during the
        // drag.
        AssociatedObject.BeginAnimation(Canvas.TopProperty, null);

        _isDragging = true;
        _startMouse = e.GetPosition(_container);
        _startPosition = new Point(Canvas.GetLeft(AssociatedObject), Canvas.GetTop(AssociatedObject));

        // Canvas.GetLeft/GetTop return NaN when no value has been set; 0 is used so the delta
        // arithmetic stays finite.
        if (double.IsNaN(_startPosition.X)) _startPosition.X = 0;
        if (double.IsNaN(_startPosition.Y)) _startPosition.Y = 0;

        // Capture keeps MouseMove and MouseUp routed to the header even when the cursor leaves it.
        // If capture is taken away, OnLostCapture ends the drag.
        _header.CaptureMouse();
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (!_isDragging || e.LeftButton != MouseButtonState.Pressed || _container == null) return;

        // Example: the press was at (100,50) with the element at (200,120). With the mouse now at
        // (130,40), the delta is (30,-10), so the element is set to (230,110).
        var delta = e.GetPosition(_container) - _startMouse;
        Canvas.SetLeft(AssociatedObject, _startPosition.X + delta.X);
        Canvas.SetTop(AssociatedObject, _startPosition.Y + delta.Y);

        // The clamp runs before the ratio update, so the stored relative position always comes
        // from an in-bounds position.
        ClampToBounds();

        // Update relative position in realtime
        UpdateRelativePosition();
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        EndDrag();
    }

    private void OnLostCapture(object sender, MouseEventArgs e)
    {
        EndDrag();
    }

    private void EndDrag()
    {
        if (!_isDragging) return;
        _isDragging = false;

        // ReleaseMouseCapture raises LostMouseCapture, which re-enters EndDrag. It returns at once
        // because _isDragging is already false.
        if (_header is { IsMouseCaptured: true })
        {
            _header.ReleaseMouseCapture();
        }

        BounceBackToSafeZone();
    }

    #endregion

    #region Boundary & Position

    /// <summary>
    /// Keeps the element fully inside the container with no margin. Example: a 800x600 container
    /// and a 320x480 element give maxX 480 and maxY 120, so left -15 becomes 0 and left 500 becomes
    /// 480. An element larger than the container is pinned at 0.
    /// </summary>
    private void ClampToBounds()
    {
        if (_container == null) return;

        var left = Canvas.GetLeft(AssociatedObject);
        var top = Canvas.GetTop(AssociatedObject);

        if (double.IsNaN(left)) left = 0;
        if (double.IsNaN(top)) top = 0;

        var maxX = Math.Max(0, _container.ActualWidth - AssociatedObject.ActualWidth);
        var maxY = Math.Max(0, _container.ActualHeight - AssociatedObject.ActualHeight);

        Canvas.SetLeft(AssociatedObject, Math.Max(0, Math.Min(left, maxX)));
        Canvas.SetTop(AssociatedObject, Math.Max(0, Math.Min(top, maxY)));
    }

    /// <summary>
    /// Converts the absolute position into a fraction of the free space. Example: left 240 with a
    /// free width of 480 gives 0.5. The denominator is floored at 1 so an element filling the
    /// container does not divide by zero.
    /// </summary>
    private void UpdateRelativePosition()
    {
        if (_container == null || _positionBehavior == null) return;

        var currentX = Canvas.GetLeft(AssociatedObject);
        var currentY = Canvas.GetTop(AssociatedObject);

        var maxX = Math.Max(1, _container.ActualWidth - AssociatedObject.ActualWidth);
        var maxY = Math.Max(1, _container.ActualHeight - AssociatedObject.ActualHeight);

        _positionBehavior.RelativeLeft = currentX / maxX;
        _positionBehavior.RelativeTop = currentY / maxY;
    }

    #endregion

    #region Bounce / Snap to Safe Zone

    /// <summary>
    /// Slide with animation toward the nearest safe zone if pushed out of bounds.
    /// Safe zone: inside the container edges with an 8px margin (bottom margin at least the effective bottom offset).
    /// </summary>
    private void BounceBackToSafeZone()
    {
        // Target range per axis is [SafeMargin, container size - element size - margin]. The
        // bottom margin is the larger of SafeMargin and the sibling's EffectiveBottomOffset.
        if (_container == null) return;

        var currentLeft = Canvas.GetLeft(AssociatedObject);
        var currentTop = Canvas.GetTop(AssociatedObject);

        if (double.IsNaN(currentLeft)) currentLeft = 0;
        if (double.IsNaN(currentTop)) currentTop = 0;

        // Fetch effective bottom offset from behavior (0 if hidden, ExpandedBottomOffset if shown)
        var effectiveBottomOffset = Math.Max(SafeMargin,
            _positionBehavior?.EffectiveBottomOffset ?? 0);
        // Example: a 800x600 container, a 320x480 element and a bottom margin of 8 give maxX 472
        // and maxY 112.
        var maxX = _container.ActualWidth - AssociatedObject.ActualWidth - SafeMargin;
        var maxY = _container.ActualHeight - AssociatedObject.ActualHeight - effectiveBottomOffset;

        // The lower bound is applied last, so when the element is too large for the range it is
        // placed at SafeMargin.
        var targetLeft = Math.Max(SafeMargin, Math.Min(currentLeft, maxX));
        var targetTop = Math.Max(SafeMargin, Math.Min(currentTop, maxY));

        var needsBounce = false;

        // Only axes whose target differs from the current value are animated.
        if (currentLeft != targetLeft)
        {
            needsBounce = true;
            var animX = new DoubleAnimation
            {
                From = currentLeft,
                To = targetLeft,
                Duration = TimeSpan.FromMilliseconds(AnimationDurationMsec),
                EasingFunction = _easeOut,
                FillBehavior = FillBehavior.HoldEnd
            };
            // On completion, the target is written as the local value and the animation is
            // removed, so the held end value no longer masks later SetLeft calls. When both axes
            // animate, SavePosition runs once per axis, and the command executes twice.
            animX.Completed += (_, _) =>
            {
                Canvas.SetLeft(AssociatedObject, targetLeft);
                AssociatedObject.BeginAnimation(Canvas.LeftProperty, null);
                SavePosition();
            };
            AssociatedObject.BeginAnimation(Canvas.LeftProperty, animX);
        }

        if (currentTop != targetTop)
        {
            needsBounce = true;
            var animY = new DoubleAnimation
            {
                From = currentTop,
                To = targetTop,
                Duration = TimeSpan.FromMilliseconds(AnimationDurationMsec),
                EasingFunction = _easeOut,
                FillBehavior = FillBehavior.HoldEnd
            };
            animY.Completed += (_, _) =>
            {
                Canvas.SetTop(AssociatedObject, targetTop);
                AssociatedObject.BeginAnimation(Canvas.TopProperty, null);
                SavePosition();
            };
            AssociatedObject.BeginAnimation(Canvas.TopProperty, animY);
        }

        // Synchronize relative position and save even if no animation was run (e.g., if already in a safe position)
        if (!needsBounce)
        {
            // With no animation, the position is saved immediately so every drag still reports its
            // result.
            SavePosition();
        }
    }

    /// <summary>
    /// Synchronizes current position and notifies ViewModel via DragCompletedCommand.
    /// </summary>
    private void SavePosition()
    {
        // With no position behavior, nothing is synced and the command is not executed.
        if (_positionBehavior != null)
        {
            UpdateRelativePosition();
            // The point carries the ratios, typically in 0..1, not pixel coordinates.
            DragCompletedCommand?.Execute(new Point(_positionBehavior.RelativeLeft, _positionBehavior.RelativeTop));
        }
    }

    #endregion
}
