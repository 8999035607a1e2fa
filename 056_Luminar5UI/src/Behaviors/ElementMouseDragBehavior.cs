/*
 * Lets the mouse drag an element across its visual parent by keeping the element's Canvas.Left and
 * Canvas.Top in step with a two-way bindable Position. Pressing the left button records where the
 * element was grabbed and captures the mouse; each move while dragging sets Position from the
 * pointer's place in the parent minus that offset; releasing the button lets go of the capture.
 * Dragging ends whenever capture is lost, and every Position change, whether from a drag or from a
 * binding, places the element through PlaceElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

/// <summary>
/// Lets the mouse drag the associated element over its parent Canvas. Position is the element's
/// place on the Canvas (left, top), kept in step both ways; IsDragging is true while the left
/// button holds the element.
/// </summary>
public class ElementMouseDragBehavior : Behavior<FrameworkElement>
{
    private Point _grabOffset;

    public static readonly DependencyProperty IsDraggingProperty =
        DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(ElementMouseDragBehavior));

    public bool IsDragging
    {
        get => (bool)GetValue(IsDraggingProperty);
        set => SetValue(IsDraggingProperty, value);
    }

    /// <summary>
    /// Two-way by default, so a drag writes the new place back to the bound source, and a value set
    /// by the source moves the element through OnPositionChanged.
    /// </summary>
    public static readonly DependencyProperty PositionProperty =
        DependencyProperty.Register(nameof(Position), typeof(Point), typeof(ElementMouseDragBehavior),
            new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPositionChanged));

    public Point Position
    {
        get => (Point)GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
        AssociatedObject.MouseMove += OnMouseMove;
        AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
        AssociatedObject.LostMouseCapture += OnLostMouseCapture;
        // Applies a Position that was set or bound before the behaviour was attached.
        PlaceElement();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
        AssociatedObject.MouseMove -= OnMouseMove;
        AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        AssociatedObject.LostMouseCapture -= OnLostMouseCapture;
        base.OnDetaching();
    }

    private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ElementMouseDragBehavior)d).PlaceElement();
    }

    private void PlaceElement()
    {
        // OnPositionChanged can run while no element is attached.
        if (AssociatedObject is null)
        {
            return;
        }

        Canvas.SetLeft(AssociatedObject, Position.X);
        Canvas.SetTop(AssociatedObject, Position.Y);
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Where the element was grabbed, so it does not jump under the pointer.
        _grabOffset = e.GetPosition(AssociatedObject);
        // Dragging starts only if the capture succeeds; marking the press handled keeps it from
        // going on to parent elements.
        if (AssociatedObject.CaptureMouse())
        {
            IsDragging = true;
            e.Handled = true;
        }
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        var canvas = GetCanvas();
        if (!IsDragging || canvas is null)
        {
            return;
        }

        var point = e.GetPosition(canvas);
        // Example: grabbed at (10, 5) inside the element, with the pointer at (110, 45) in the
        // parent, Position becomes (100, 40), so the grabbed point stays under the pointer.
        Position = new Point(point.X - _grabOffset.X, point.Y - _grabOffset.Y);
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (IsDragging)
        {
            // Releasing capture raises LostMouseCapture, which clears IsDragging; that handler
            // also ends a drag when capture is lost any other way.
            AssociatedObject.ReleaseMouseCapture();
            e.Handled = true;
        }
    }

    private void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        IsDragging = false;
    }

    /// <summary>
    /// The element the Canvas coordinates are taken from: the element's visual parent.
    /// </summary>
    private UIElement GetCanvas()
    {
        return System.Windows.Media.VisualTreeHelper.GetParent(AssociatedObject) as UIElement;
    }
}
