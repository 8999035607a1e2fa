/*
 * Positions an element that sits directly in a Canvas using an anchor element's size. It is
 * centred horizontally on the anchor's width and placed vertically at the anchor's height, and
 * each position is then shifted by the offset properties. The position is recomputed when either
 * element changes size, when an offset changes or when the anchor is replaced. Size subscriptions
 * are added on attach and removed on detach. An element whose parent is not a Canvas, or that has
 * no anchor, is left where it is.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

public class ElementPositionBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty VerticalOffsetProperty =
        DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ElementPositionBehavior),
            new PropertyMetadata(default(double), OnOffsetChange));

    public double VerticalOffset
    {
        get => (double)GetValue(VerticalOffsetProperty);
        set => SetValue(VerticalOffsetProperty, value);
    }

    public static readonly DependencyProperty HorizontalOffsetProperty =
        DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ElementPositionBehavior),
            new PropertyMetadata(default(double), OnOffsetChange));

    public double HorizontalOffset
    {
        get => (double)GetValue(HorizontalOffsetProperty);
        set => SetValue(HorizontalOffsetProperty, value);
    }

    public static readonly DependencyProperty AnchorElementProperty =
        DependencyProperty.Register("AnchorElement", typeof(FrameworkElement), typeof(ElementPositionBehavior),
            new PropertyMetadata(default(FrameworkElement), OnAnchorChange));

    public FrameworkElement AnchorElement
    {
        get => (FrameworkElement)GetValue(AnchorElementProperty);
        set => SetValue(AnchorElementProperty, value);
    }

    private static void OnAnchorChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Changes made before the behavior is attached are skipped here; OnAttached then
        // subscribes to whatever anchor is set at that time.
        if (d is ElementPositionBehavior { AssociatedObject: not null } behavior)
        {
            if (e.OldValue is FrameworkElement oldAnchor)
            {
                // Unhooking the replaced anchor stops its later resizes from moving this element.
                oldAnchor.SizeChanged -= behavior.OnSizeChanged;
            }
            if (e.NewValue is FrameworkElement newAnchor)
            {
                newAnchor.SizeChanged += behavior.OnSizeChanged;
            }
            behavior.CalculatePosition();
        }
    }

    private static void OnOffsetChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ElementPositionBehavior { AssociatedObject: not null } behavior)
        {
            behavior.CalculatePosition();
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SizeChanged += OnSizeChanged;
        // The anchor present at attach time is followed here; later anchors are followed by
        // OnAnchorChange.
        if (AnchorElement != null)
        {
            AnchorElement.SizeChanged += OnSizeChanged;
        }
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        CalculatePosition();
    }

    private void CalculatePosition()
    {
        if (AssociatedObject.Parent is Canvas && AnchorElement != null)
        {
            // The terms cancel to the anchor's ActualHeight whatever the element's height: with an
            // anchor 100 high and an element 40 high, this gives 30 + 20 + 50 = 100.
            var top = (AnchorElement.ActualHeight - AssociatedObject.ActualHeight) / 2 + AssociatedObject.ActualHeight / 2 + AnchorElement.ActualHeight / 2;
            // With an anchor 200 wide and an element 50 wide, this gives 75. The value is negative
            // when the element is wider than the anchor.
            var left = (AnchorElement.ActualWidth - AssociatedObject.ActualWidth) / 2;
            Canvas.SetTop(AssociatedObject, top + VerticalOffset);
            Canvas.SetLeft(AssociatedObject, left + HorizontalOffset);
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        CalculatePosition();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.SizeChanged -= OnSizeChanged;
        // This unhooks the anchor set at detach time, which is the one OnAnchorChange last
        // subscribed while attached.
        if (AnchorElement != null)
        {
            AnchorElement.SizeChanged -= OnSizeChanged;
        }
        base.OnDetaching();
    }
}
