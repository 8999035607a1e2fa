/*
 * Lets the user mark a rectangular region over a container: drawing it with a mouse drag on a
 * canvas, moving it with a thumb, or resizing it from edge and corner thumbs. Each gesture updates
 * the SelectionGrid element and mirrors its position and size into the SelectedPointX,
 * SelectedPointY and SelectionSize dependency properties, so bindings outside the control can
 * follow it. A canvas drag runs in order: mouse down captures the mouse and fires
 * SelectionStartCommand, moves stretch the box, and mouse up enforces a minimum size, releases
 * capture and fires SelectionCompleteCommand. A PanoramaTrimViewModel found as DataContext at load
 * can reset the box to a centred default or restore a saved one through its events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

public partial class ObjectSelectionControl : UserControl
{
    /// <summary>
    /// Side length of the square box used whenever the selection is reset.
    /// </summary>
    private const int _defaultSelectionSize = 150;

    /// <summary>
    /// Applied as the grid's MinWidth/MinHeight at all times except while a canvas drag is in
    /// progress, when it is lifted so the box can start from zero.
    /// </summary>
    private readonly Size _selectionMinSize = new(25, 25);
    /// <summary>
    /// Anchor corner of a canvas drag in canvas coordinates; the box spans from here to the clamped
    /// pointer position.
    /// </summary>
    private Point _selectionStartPoint;

    public double SelectedPointX
    {
        get => (double)GetValue(SelectedPointXProperty);
        set { SetValue(SelectedPointXProperty, value); }
    }

    public double SelectedPointY
    {
        get => (double)GetValue(SelectedPointYProperty);
        set { SetValue(SelectedPointYProperty, value); }
    }

    public Size SelectionSize
    {
        get => (Size)GetValue(SelectionSizeProperty);
        set { SetValue(SelectionSizeProperty, value); }
    }

    public Size ControlSize
    {
        get => (Size)GetValue(ControlSizeProperty);
        set { SetValue(ControlSizeProperty, value); }
    }

    public Size ContainerSize
    {
        get => (Size)GetValue(ContainerSizeProperty);
        set { SetValue(ContainerSizeProperty, value); }
    }

    /// <summary>
    /// Set from tunnelling preview events on the whole control, so it turns true before any child,
    /// including the thumbs and the canvas, handles the press.
    /// </summary>
    public bool IsPressed
    {
        get => (bool)GetValue(IsPressedProperty);
        set { SetValue(IsPressedProperty, value); }
    }

    public ICommand SelectionStartCommand
    {
        get => (ICommand)GetValue(SelectionStartCommandProperty);
        set { SetValue(SelectionStartCommandProperty, value); }
    }

    public ICommand SelectionCompleteCommand
    {
        get => (ICommand)GetValue(SelectionCompleteCommandProperty);
        set { SetValue(SelectionCompleteCommandProperty, value); }
    }

    public ObjectSelectionControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        SizeChanged += OnSizeChanged;
        PreviewMouseDown += OnPreviewMouseDown;
        PreviewMouseUp += OnPreviewMouseUp;

        // The minimum also limits the resize thumbs, whose shrink amount is capped at
        // ActualWidth/ActualHeight minus these values.
        SelectionGrid.MinWidth = _selectionMinSize.Width;
        SelectionGrid.MinHeight = _selectionMinSize.Height;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The handlers are attached once, from the DataContext present at load; if it is not a
        // PanoramaTrimViewModel, neither reset nor restore can reach this control.
        if (DataContext is PanoramaTrimViewModel viewModel)
        {
            viewModel.ResetObjectSelection += ResetPosition;
            viewModel.SetSavedPosition += SetSavedPositionAndSize;
        }
    }

    /// <summary>
    /// Any resize of the control throws away the current box and centres a 150x150 one, e.g. a
    /// 800x600 container puts it at (325, 225). The grid's Width/Height are reset along with
    /// SelectionSize.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        SelectionSize = new Size(_defaultSelectionSize, _defaultSelectionSize);
        SelectionGrid.Width = _defaultSelectionSize;
        SelectionGrid.Height = _defaultSelectionSize;
        var posX = (ContainerSize.Width - _defaultSelectionSize) / 2;
        var posY = (ContainerSize.Height - _defaultSelectionSize) / 2;
        SelectedPointX = posX;
        SelectedPointY = posY;
    }

    private void MoveThumbOnDragDelta(object sender, DragDeltaEventArgs e)
    {
        // The current top-left is read from layout rather than from SelectedPointX/Y, so the move
        // starts from where the grid is actually drawn.
        var leftTop = SelectionGrid.TranslatePoint(new Point(0, 0), SelectionCanvas);
        var left = leftTop.X;
        var top = leftTop.Y;

        var newLeft = left + e.HorizontalChange;
        var newTop = top + e.VerticalChange;

        // Keeps the whole box inside ContainerSize, e.g. an 800-wide container, a 150-wide box at
        // left 700 and a change of +10 gives 860 > 800, so left becomes 650.
        if (newLeft < 0)
        {
            newLeft = 0;
        }
        else if (newLeft + SelectionSize.Width > ContainerSize.Width)
        {
            newLeft = ContainerSize.Width - SelectionSize.Width;
        }

        if (newTop < 0)
        {
            newTop = 0;
        }
        else if (newTop + SelectionSize.Height > ContainerSize.Height)
        {
            newTop = ContainerSize.Height - SelectionSize.Height;
        }

        Canvas.SetLeft(SelectionGrid, newLeft);
        Canvas.SetTop(SelectionGrid, newTop);

        // Size is unchanged by a move; this only re-publishes the laid-out size.
        SelectionSize = new(SelectionGrid.ActualWidth, SelectionGrid.ActualHeight);
    }

    /// <summary>
    /// Which edges move depends on the thumb's alignment: Top/Bottom change height, Left/Right
    /// change width, and a corner thumb with both set resizes both axes in one delta; Center or
    /// Stretch alignments leave that axis alone.
    /// </summary>
    private void ResizeThumbOnDragDelta(object sender, DragDeltaEventArgs e)
    {
        if (sender is Thumb resizeThumb)
        {
            switch (resizeThumb.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    {
                        // A positive change shrinks the box from the top and is capped so height
                        // cannot drop below MinHeight, e.g. ActualHeight 150, MinHeight 25 and a
                        // change of 200 gives 125, moving the top down 125 and leaving height 25.
                        var height = Math.Min(e.VerticalChange, (SelectionGrid.ActualHeight - SelectionGrid.MinHeight));
                        var top = Canvas.GetTop(SelectionGrid) + height;

                        // Not letting the height extend beyond the top of the canvas
                        if (top < 0)
                        {
                            Canvas.SetTop(SelectionGrid, 0);
                            // Pinning the top at 0 and taking the height from the Y of the
                            // bottom-right corner in canvas space keeps the bottom edge where the
                            // last layout drew it.
                            SelectionGrid.Height = SelectionGrid.TranslatePoint(
                                new Point(SelectionGrid.ActualWidth, SelectionGrid.ActualHeight),
                                SelectionCanvas
                            ).Y;
                        }
                        else
                        {
                            Canvas.SetTop(SelectionGrid, top);
                            SelectionGrid.Height = SelectionGrid.ActualHeight - height;
                        }
                        break;
                    }
                case VerticalAlignment.Bottom:
                    {
                        // The sign is flipped because dragging the bottom edge down must grow the
                        // box, e.g. a change of +20 gives -20, so height 150 becomes 170.
                        var height = Math.Min(-e.VerticalChange, (SelectionGrid.ActualHeight - SelectionGrid.MinHeight));

                        // Not letting the height extend beyond the bottom of the canvas
                        if (SelectedPointY + SelectionGrid.ActualHeight - height > SelectionCanvas.ActualHeight)
                        {
                            SelectionGrid.Height = SelectionCanvas.ActualHeight - SelectedPointY;
                        }
                        else
                        {
                            SelectionGrid.Height = SelectionGrid.ActualHeight - height;
                        }
                        break;
                    }
            }

            switch (resizeThumb.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    {
                        // Same rule as the top edge, applied to width: a positive change moves the
                        // left edge right and narrows the box, never below MinWidth.
                        var width = Math.Min(e.HorizontalChange, (SelectionGrid.ActualWidth - SelectionGrid.MinWidth));
                        var left = Canvas.GetLeft(SelectionGrid) + width;

                        // Not letting the width extend beyond the left of the canvas
                        if (left < 0)
                        {
                            Canvas.SetLeft(SelectionGrid, 0);
                            SelectionGrid.Width = SelectionGrid.TranslatePoint(
                                new Point(SelectionGrid.ActualWidth, SelectionGrid.ActualHeight),
                                SelectionCanvas
                            ).X;
                        }
                        else
                        {
                            Canvas.SetLeft(SelectionGrid, left);
                            SelectionGrid.Width = SelectionGrid.ActualWidth - width;
                        }
                        break;
                    }
                case HorizontalAlignment.Right:
                    {
                        var width = Math.Min(-e.HorizontalChange, (SelectionGrid.ActualWidth - SelectionGrid.MinWidth));

                        // Not letting the width extend beyond the right of the canvas
                        if (SelectedPointX + SelectionGrid.ActualWidth - width > SelectionCanvas.ActualWidth)
                        {
                            SelectionGrid.Width = SelectionCanvas.ActualWidth - SelectedPointX;
                        }
                        else
                        {
                            SelectionGrid.Width = SelectionGrid.ActualWidth - width;
                        }
                        break;
                    }
            }

            // Taken from ActualWidth/ActualHeight, which reflect the last layout pass, not the
            // Width/Height just assigned.
            SelectionSize = new(SelectionGrid.ActualWidth, SelectionGrid.ActualHeight);
        }

        // Marked handled even when the sender is not a Thumb, so the drag never bubbles to
        // parents.
        e.Handled = true;
    }

    /// <summary>
    /// Raised by the view model's SetSavedPosition event; the size is written to the grid and to
    /// SelectionSize, and the point to SelectedPointX/Y, with no clamping against the container.
    /// </summary>
    private void SetSavedPositionAndSize(Point point, System.Windows.Size size)
    {
        SelectionGrid.Width = size.Width;
        SelectionGrid.Height = size.Height;
        SelectedPointX = point.X;
        SelectedPointY = point.Y;
        SelectionSize = new(size.Width, size.Height);
    }

    /// <summary>
    /// Same centring as on resize, triggered by the view model's ResetObjectSelection event instead
    /// of a layout change.
    /// </summary>
    private void ResetPosition()
    {
        SelectionSize = new(_defaultSelectionSize, _defaultSelectionSize);
        SelectionGrid.Width = _defaultSelectionSize;
        SelectionGrid.Height = _defaultSelectionSize;
        var posX = (ContainerSize.Width - _defaultSelectionSize) / 2;
        var posY = (ContainerSize.Height - _defaultSelectionSize) / 2;
        SelectedPointX = posX;
        SelectedPointY = posY;
    }

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        IsPressed = true;
    }

    private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        IsPressed = false;
    }

    private void OnCanvasMouseDown(object sender, MouseButtonEventArgs e)
    {
        // With no command bound, or CanExecute returning false, the mouse is not captured, so the
        // move and up handlers below, which require capture, do nothing.
        if (sender is Canvas canvas && SelectionStartCommand?.CanExecute(null) == true)
        {
            canvas.CaptureMouse();

            // Both minimums are lifted so the box can grow from a zero-size point under the
            // cursor; mouse up restores them.
            SelectionGrid.MinWidth = SelectionGrid.MinHeight = 0;
            SelectionGrid.Width = SelectionGrid.Height = 0;

            _selectionStartPoint = e.GetPosition(canvas);
            SelectedPointX = _selectionStartPoint.X;
            SelectedPointY = _selectionStartPoint.Y;

            SelectionStartCommand.Execute(null);
        }
    }

    private void OnCanvasMouseMove(object sender, MouseEventArgs e)
    {
        if (sender is Canvas canvas && canvas.IsMouseCaptured)
        {
            // The pointer is clamped to the canvas because capture keeps delivering moves after
            // the cursor leaves it.
            var selection = e.GetPosition(canvas);
            selection.X = Math.Clamp(selection.X, 0, canvas.ActualWidth);
            selection.Y = Math.Clamp(selection.Y, 0, canvas.ActualHeight);

            var delta = selection - _selectionStartPoint;

            SelectionGrid.Width = Math.Abs(delta.X);
            SelectionGrid.Height = Math.Abs(delta.Y);

            // The origin is the smaller corner, so dragging up or left still gives a positive
            // size, e.g. start (100, 100) and pointer (60, 130) give delta (-40, 30), origin (60,
            // 100) and size 40x30.
            SelectedPointX = _selectionStartPoint.X + Math.Min(delta.X, 0);
            SelectedPointY = _selectionStartPoint.Y + Math.Min(delta.Y, 0);

            SelectionSize = new(Math.Abs(delta.X), Math.Abs(delta.Y));
        }
    }

    private void OnCanvasMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is Canvas canvas && canvas.IsMouseCaptured)
        {
            SelectionGrid.MinWidth = _selectionMinSize.Width;
            SelectionGrid.MinHeight = _selectionMinSize.Height;

            // An undersized box is widened to the minimum around its centre and kept inside the
            // canvas, e.g. width 10 at X 100 gives 100 - (25 - 10) / 2 = 92.5.
            if (SelectionGrid.ActualWidth < _selectionMinSize.Width)
            {
                SelectionGrid.Width = _selectionMinSize.Width;
                // ActualWidth still holds the drawn width here, because layout has not run since
                // Width was set.
                double targetPointX = SelectedPointX - (_selectionMinSize.Width - SelectionGrid.ActualWidth) / 2;
                SelectedPointX = Math.Clamp(targetPointX, 0, canvas.ActualWidth - _selectionMinSize.Width);
            }

            if (SelectionGrid.ActualHeight < _selectionMinSize.Height)
            {
                SelectionGrid.Height = _selectionMinSize.Height;
                double targetPointY = SelectedPointY - (_selectionMinSize.Height - SelectionGrid.ActualHeight) / 2;
                SelectedPointY = Math.Clamp(targetPointY, 0, canvas.ActualHeight - _selectionMinSize.Height);
            }

            // Width/Height are used instead of ActualWidth/ActualHeight so the enlarged minimum is
            // published before layout catches up.
            SelectionSize = new(SelectionGrid.Width, SelectionGrid.Height);

            // Capture is released before the completion command runs, so any further moves are
            // ignored by the handler above.
            canvas.ReleaseMouseCapture();
            SelectionCompleteCommand?.Execute(null);
        }
    }

    #region Dependency properties
    public static readonly DependencyProperty SelectedPointXProperty =
        DependencyProperty.Register(nameof(SelectedPointX), typeof(double), typeof(ObjectSelectionControl), new PropertyMetadata(0.0));

    public static readonly DependencyProperty SelectedPointYProperty =
        DependencyProperty.Register(nameof(SelectedPointY), typeof(double), typeof(ObjectSelectionControl), new PropertyMetadata(0.0));

    public static readonly DependencyProperty SelectionSizeProperty =
        DependencyProperty.Register(nameof(SelectionSize), typeof(Size), typeof(ObjectSelectionControl), new PropertyMetadata(new Size(0, 0)));

    public static readonly DependencyProperty ControlSizeProperty =
        DependencyProperty.Register(nameof(ControlSize), typeof(Size), typeof(ObjectSelectionControl), new PropertyMetadata(new Size(0, 0)));

    public static readonly DependencyProperty ContainerSizeProperty =
        DependencyProperty.Register(nameof(ContainerSize), typeof(Size), typeof(ObjectSelectionControl), new PropertyMetadata(new Size(0, 0)));

    public static readonly DependencyProperty IsPressedProperty =
        DependencyProperty.Register(nameof(IsPressed), typeof(bool), typeof(ObjectSelectionControl), new PropertyMetadata(false));

    /// <summary>
    /// The command properties are registered with no default metadata, so they are null until
    /// bound, which is why each use is guarded with a null-conditional call.
    /// </summary>
    public static readonly DependencyProperty SelectionStartCommandProperty =
        DependencyProperty.Register(nameof(SelectionStartCommand), typeof(ICommand), typeof(ObjectSelectionControl));

    public static readonly DependencyProperty SelectionCompleteCommandProperty =
        DependencyProperty.Register(nameof(SelectionCompleteCommand), typeof(ICommand), typeof(ObjectSelectionControl));
    #endregion
}
