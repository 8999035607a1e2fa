/*
 * Positions an element on its parent Canvas, either from a per-axis relative position (0..1) or,
 * when that is unset or the content is hidden, at the bottom-right corner inset by Margin.
 * UpdatePosition is the only method here that writes Canvas.Left/Top. It runs when visibility or
 * the collapsed size changes, when fixed mode is switched on, and when the element or its parent
 * resizes. RelativeLeft/RelativeTop are also written by CanvasContentDragBehavior, and Loaded
 * reseeds them from InitialPosition. Layout is deferred through the dispatcher until the parent
 * has a nonzero size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors;

/// <summary>
/// Manages the bottom-right position within the canvas host.
/// Automatically changes the bottom offset when IsContentVisible is toggled.
/// </summary>
public class CanvasContentPositionBehavior : Behavior<FrameworkElement>
{
    #region Dependency Properties

    /// <summary>
    /// Toggling visibility repositions the element. While hidden, the collapsed size and the
    /// bottom-right corner are used.
    /// </summary>
    public static readonly DependencyProperty IsContentVisibleProperty =
        DependencyProperty.Register(nameof(IsContentVisible), typeof(bool), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(false, OnIsContentVisibleChanged));

    /// <summary>
    /// Used only as a fallback while ActualWidth is still 0. Loaded overwrites it with
    /// InitialSize.Width.
    /// </summary>
    public static readonly DependencyProperty ExpandedWidthProperty =
        DependencyProperty.Register(nameof(ExpandedWidth), typeof(double), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(320d));

    public static readonly DependencyProperty ExpandedHeightProperty =
        DependencyProperty.Register(nameof(ExpandedHeight), typeof(double), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(480d));

    /// <summary>
    /// The collapsed sizes share the visibility callback, so changing either one repositions the
    /// element.
    /// </summary>
    public static readonly DependencyProperty CollapsedWidthProperty =
        DependencyProperty.Register(nameof(CollapsedWidth), typeof(double), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(44d, OnIsContentVisibleChanged));

    public static readonly DependencyProperty CollapsedHeightProperty =
        DependencyProperty.Register(nameof(CollapsedHeight), typeof(double), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(44d, OnIsContentVisibleChanged));

    /// <summary>
    /// The default of (-1,-1) counts as "no relative position", so UpdatePosition places the
    /// element at the bottom-right corner.
    /// </summary>
    public static readonly DependencyProperty InitialPositionProperty =
        DependencyProperty.Register(nameof(InitialPosition), typeof(Point), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(new Point(-1, -1)));

    /// <summary>
    /// Copied into ExpandedWidth/ExpandedHeight on Loaded, replacing any values set on those
    /// properties directly.
    /// </summary>
    public static readonly DependencyProperty InitialSizeProperty =
        DependencyProperty.Register(nameof(InitialSize), typeof(Size), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(new Size(320, 480)));

    /// <summary>
    /// If set to true (Fixed Position Mode), InitialPosition is applied as the relative position.
    /// </summary>
    public static readonly DependencyProperty IsPositionFixedProperty =
        DependencyProperty.Register(nameof(IsPositionFixed), typeof(bool), typeof(CanvasContentPositionBehavior),
            new PropertyMetadata(false, OnIsPositionFixedChanged));

    #endregion

    #region Properties

    /// <summary>
    /// Margin is the inset from every edge, and it is also subtracted from the space available to
    /// the content. It is a plain property, so changing it does not reposition the element.
    /// </summary>
    public double Margin { get; set; } = 8;
    /// <summary>
    /// Shifts only the hidden element further left in the corner placement. The final clamp can
    /// still pull it back to Margin.
    /// </summary>
    public double CollapsedOffsetX { get; set; } = 0;
    /// <summary>
    /// Extra space reserved at the bottom, applied only while the content is visible.
    /// </summary>
    public double ExpandedBottomOffset { get; set; } = 0;

    /// <summary>
    /// Returns the effective bottom offset. 0 if hidden, ExpandedBottomOffset if shown.
    /// </summary>
    public double EffectiveBottomOffset => IsContentVisible ? ExpandedBottomOffset : 0;

    // Relative position state (0..1), initialized from InitialPosition
    public double RelativeLeft { get; set; } = -1;
    /// <summary>
    /// These have no change notification. A new value takes effect at the next UpdatePosition call.
    /// </summary>
    public double RelativeTop { get; set; } = -1;

    public bool IsContentVisible
    {
        get => (bool)GetValue(IsContentVisibleProperty);
        set => SetValue(IsContentVisibleProperty, value);
    }

    public double ExpandedWidth
    {
        get => (double)GetValue(ExpandedWidthProperty);
        set => SetValue(ExpandedWidthProperty, value);
    }

    public double ExpandedHeight
    {
        get => (double)GetValue(ExpandedHeightProperty);
        set => SetValue(ExpandedHeightProperty, value);
    }

    public double CollapsedWidth
    {
        get => (double)GetValue(CollapsedWidthProperty);
        set => SetValue(CollapsedWidthProperty, value);
    }

    public double CollapsedHeight
    {
        get => (double)GetValue(CollapsedHeightProperty);
        set => SetValue(CollapsedHeightProperty, value);
    }

    public bool IsPositionFixed
    {
        get => (bool)GetValue(IsPositionFixedProperty);
        set => SetValue(IsPositionFixedProperty, value);
    }

    public Point InitialPosition
    {
        get => (Point)GetValue(InitialPositionProperty);
        set => SetValue(InitialPositionProperty, value);
    }

    public Size InitialSize
    {
        get => (Size)GetValue(InitialSizeProperty);
        set => SetValue(InitialSizeProperty, value);
    }

    #endregion

    #region Lifecycle

    private FrameworkElement _container;

    private static void OnIsContentVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is CanvasContentPositionBehavior behavior)
        {
            behavior.UpdatePosition();
        }
    }

    private static void OnIsPositionFixedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a switch to true applies InitialPosition. Switching back to false keeps the current
        // relative position.
        if (d is CanvasContentPositionBehavior behavior && (bool)e.NewValue)
        {
            behavior.RelativeLeft = behavior.InitialPosition.X;
            behavior.RelativeTop = behavior.InitialPosition.Y;
            behavior.UpdatePosition();
        }
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += OnLoaded;
        // The element's own resize also repositions it, because the corner and clamp math depend
        // on its size.
        AssociatedObject.SizeChanged += OnContentSizeChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.SizeChanged -= OnContentSizeChanged;

        if (_container != null)
        {
            _container.SizeChanged -= OnContainerSizeChanged;
        }
    }

    private void OnContentSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Adjust position based on current ActualWidth/Height when host size changes
        UpdatePosition();
    }

    #endregion

    #region Handlers

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The visual parent is used as the container; its size defines the bounds.
        _container = VisualTreeHelper.GetParent(AssociatedObject) as FrameworkElement;

        if (_container != null)
        {
            _container.SizeChanged += OnContainerSizeChanged;
        }

        // Initialize defaults if set in properties
        RelativeLeft = InitialPosition.X;
        // Runs on every Loaded, so any relative position set by dragging is replaced with
        // InitialPosition.
        RelativeTop = InitialPosition.Y;
        ExpandedWidth = InitialSize.Width;
        ExpandedHeight = InitialSize.Height;
    }

    private void OnContainerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdatePosition();
    }

    /// <summary>
    /// Returns the width to use during calculation. Uses CollapsedWidth when hidden;
    /// otherwise ActualWidth if computed, falling back to ExpandedWidth.
    /// </summary>
    private double GetContentWidth()
    {
        if (!IsContentVisible)
            return CollapsedWidth;

        // ActualWidth is 0 before the first layout pass, so the expanded size is used until then.
        return AssociatedObject.ActualWidth > 0 ? AssociatedObject.ActualWidth : ExpandedWidth;
    }

    private double GetContentHeight()
    {
        if (!IsContentVisible)
            return CollapsedHeight;

        return AssociatedObject.ActualHeight > 0 ? AssociatedObject.ActualHeight : ExpandedHeight;
    }

    #endregion

    #region UpdatePosition

    public void UpdatePosition()
    {
        // Before Loaded there is no container, and nothing is done.
        if (_container == null) return;

        // Re-evaluate asynchronously if ActualWidth/Height are not yet computed
        if (_container.ActualWidth <= 0 || _container.ActualHeight <= 0)
        {
            // The call is re-queued at Loaded priority after layout. It keeps re-queuing for as
            // long as the parent has a zero size.
            AssociatedObject.Dispatcher.BeginInvoke(
                DispatcherPriority.Loaded,
                new Action(UpdatePosition));
            return;
        }

        var width = GetContentWidth();
        var height = GetContentHeight();
        var bottomOffset = EffectiveBottomOffset;

        // Limit content dimensions to container size
        width = Math.Max(0, Math.Min(width, _container.ActualWidth - Margin));
        // Caps the content to the container. Example: a 600-high container with margin 8 and
        // bottom offset 40 limits the height to 552.
        height = Math.Max(0, Math.Min(height, _container.ActualHeight - Margin - bottomOffset));

        double left, top;

        // If hidden or there is no relative position, position at bottom-right
        if (!IsContentVisible || RelativeLeft < 0 || RelativeTop < 0)
        {
            // Example: in a 800x600 container, a visible 320x480 element with margin 8 and bottom
            // offset 0 lands at (472,112). A hidden 44x44 element with CollapsedOffsetX 0 lands at
            // (748,548).
            left = _container.ActualWidth - width - Margin - (IsContentVisible ? 0 : CollapsedOffsetX);
            top = _container.ActualHeight - height - Margin - bottomOffset;
        }
        else
        {
            // Recalculate absolute position from relative position (0=left/top, 1=right/bottom)
            left = RelativeLeft >= 0 && RelativeLeft <= 1
                ? RelativeLeft * (_container.ActualWidth - width)
                : _container.ActualWidth - width - Margin;
            // The ratio is applied to the free space with no margin. Example: RelativeLeft 0.5, a
            // width of 800 and an element width of 320 give 240. A ratio above 1 falls back to the
            // corner on that axis only.
            top = RelativeTop >= 0 && RelativeTop <= 1
                ? RelativeTop * (_container.ActualHeight - height)
                : _container.ActualHeight - height - Margin - bottomOffset;
        }

        // Boundary clamp
        left = Math.Max(Margin, Math.Min(left, _container.ActualWidth - width - Margin));
        // Clamps into the margin-inset range. A ratio of 0 (left 0) becomes 8, and a ratio of 1
        // (left 480) becomes 472. When the upper bound is below Margin, Margin wins.
        top = Math.Max(Margin, Math.Min(top, _container.ActualHeight - height - Margin - bottomOffset));

        // The written coordinates are floored at 0.
        Canvas.SetLeft(AssociatedObject, Math.Max(0, left));
        Canvas.SetTop(AssociatedObject, Math.Max(0, top));
    }

    #endregion
}
