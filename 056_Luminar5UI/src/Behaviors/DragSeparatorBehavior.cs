/*
 * Shows where a dragged item would drop on a Border. On load it draws a single line through the
 * Border's middle, horizontal or vertical per SeparatorOrientation, using the configured brush and
 * thickness. While a drag moves over the Border, that line is painted as an unstretched background
 * aligned to whichever half holds the pointer, so it appears on the nearer edge. Leaving or
 * dropping resets the background to transparent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

public class DragSeparatorBehavior : Behavior<Border>
{
    public static readonly DependencyProperty SeparatorThicknessProperty = DependencyProperty.Register(
        nameof(SeparatorThickness), typeof(double), typeof(DragSeparatorBehavior), new PropertyMetadata(1.0));

    /// <summary>
    /// The default lime brush is a single instance shared by every behavior that sets no brush of
    /// its own.
    /// </summary>
    public static readonly DependencyProperty SeparatorBrushProperty = DependencyProperty.Register(
        nameof(SeparatorBrush), typeof(SolidColorBrush), typeof(DragSeparatorBehavior),
        new PropertyMetadata(new SolidColorBrush(Colors.Lime)));

    public static readonly DependencyProperty SeparatorOrientationProperty = DependencyProperty.Register(
        nameof(SeparatorOrientation), typeof(Orientation), typeof(DragSeparatorBehavior),
        new PropertyMetadata(Orientation.Horizontal));

    /// <summary>
    /// Built once in OnLoaded from the Border's size at that moment; later resizes or property
    /// changes do not rebuild it.
    /// </summary>
    private Drawing? _separator;

    public double SeparatorThickness
    {
        get => (double)GetValue(SeparatorThicknessProperty);
        set => SetValue(SeparatorThicknessProperty, value);
    }

    public SolidColorBrush SeparatorBrush
    {
        get => (SolidColorBrush)GetValue(SeparatorBrushProperty);
        set => SetValue(SeparatorBrushProperty, value);
    }

    public Orientation SeparatorOrientation
    {
        get => (Orientation)GetValue(SeparatorOrientationProperty);
        set => SetValue(SeparatorOrientationProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewDragOver += OnDragOver;
        AssociatedObject.PreviewDragLeave += OnDragLeave;
        AssociatedObject.PreviewDrop += OnPreviewDrop;
        AssociatedObject.Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _separator = GetLineDrawing(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
    }

    private void OnDragOver(object sender, DragEventArgs e)
    {
        if (sender is not FrameworkElement element)
        {
            return;
        }

        // The pointer picks the half: left or right by X for a vertical separator, top or bottom
        // by Y for a horizontal one, while the other axis stays centred. Example: on a 200-high
        // Border with the pointer at Y 150, a horizontal separator aligns Bottom.
        var position = e.GetPosition(element);
        AlignmentX alignmentX = AlignmentX.Center;
        AlignmentY alignmentY = AlignmentY.Center;

        switch (SeparatorOrientation)
        {
            case Orientation.Vertical:
                if (position.X < AssociatedObject.ActualWidth / 2)
                {
                    alignmentX = AlignmentX.Left;
                }
                else
                {
                    alignmentX = AlignmentX.Right;
                }

                break;

            case Orientation.Horizontal:
                if (position.Y < AssociatedObject.ActualHeight / 2)
                {
                    alignmentY = AlignmentY.Top;
                }
                else
                {
                    alignmentY = AlignmentY.Bottom;
                }

                break;
        }

        // Stretch.None keeps the drawing at its own size, so the alignment moves the line to that
        // edge instead of scaling it across the Border. A new brush is made on every DragOver
        // event.
        DrawingBrush drawingBrush = new()
        {
            Stretch = Stretch.None,
            AlignmentX = alignmentX,
            AlignmentY = alignmentY,
            Drawing = _separator
        };

        AssociatedObject.Background = drawingBrush;
    }

    private Drawing GetLineDrawing(double actualWidth, double actualHeight)
    {
        var group = new DrawingGroup();

        // The drawing's bounds are only the line and its pen width, so the background alignment,
        // not these coordinates, decides where the line shows.
        switch (SeparatorOrientation)
        {
            case Orientation.Horizontal:
                group.Children.Add(CreateLine(
                    new Point(0, actualHeight / 2),
                    new Point(actualWidth, actualHeight / 2)));
                break;

            case Orientation.Vertical:
                group.Children.Add(CreateLine(
                    new Point(actualWidth / 2, 0),
                    new Point(actualWidth / 2, actualHeight)));
                break;
        }

        return group;
    }

    private GeometryDrawing CreateLine(Point startPoint, Point endPoint)
    {
        var line = new LineGeometry(startPoint, endPoint);
        // One brush serves as both fill and pen; a line geometry has no area, so the pen draws the
        // visible stroke.
        return new GeometryDrawing(
            SeparatorBrush,
            new Pen(SeparatorBrush, SeparatorThickness),
            line);
    }

    private void OnDragLeave(object sender, DragEventArgs e) => ResetBorder();

    private void OnPreviewDrop(object sender, DragEventArgs e) => ResetBorder();

    /// <summary>
    /// Transparent rather than null keeps the Border hit-testable, so later drag events still reach
    /// it.
    /// </summary>
    private void ResetBorder() => AssociatedObject.Background = Brushes.Transparent;

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewDragOver -= OnDragOver;
        AssociatedObject.PreviewDragLeave -= OnDragLeave;
        AssociatedObject.PreviewDrop -= OnPreviewDrop;
        base.OnDetaching();
    }
}
