/*
 * Drag-and-drop reordering of gallery items, driven by attached properties, with all drag state
 * kept in static fields that every element using it shares, so only one drag can be tracked at a
 * time. Enabling the property hooks the mouse and drag events. A left press records a start point.
 * Moving past the system drag distance finds the item's data context, builds a DragAdorner from
 * its ContentPresenter and runs a blocking DoDragDrop. During DragOver on a ScrollViewer, the
 * nearest VirtualCanvasGallery item shows a left or right insert line, and the view auto-scrolls
 * near its edges. Drop turns the last target and side into an insert index for DropCommand, then
 * resets the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Common.MVVM.Helper;
using Luminar.DAM.Gallery.VirtualCanvas;
using Luminar.UI.Adorners;

namespace Luminar.DAM.Gallery.Behaviors
{
    public static class DragDropHelper
    {
        /// <summary>
        /// Setting true subscribes the six handlers and setting false removes them. The callback
        /// only runs when the value actually changes, so repeating the same value does not
        /// subscribe twice.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(nameof(IsEnabled), typeof(bool), typeof(DragDropHelper),
            new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Read from the element that raised Drop. Its parameter is a Tuple of the dragged data and
        /// the insert index, and the index is -1 when no target could be resolved.
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached(nameof(DropCommand), typeof(System.Windows.Input.ICommand), typeof(DragDropHelper));

        /// <summary>
        /// Names of the child elements that FindChild looks for inside each item. ShowInsertLine
        /// only toggles visibility when both names are found.
        /// </summary>
        private static string _leftInsertLine = "LeftInsertLine";
        private static string _rightInsertLine = "RightInsertLine";
        /// <summary>
        /// Height in pixels of the bands at the top and bottom of the ScrollViewer that trigger
        /// auto-scroll. Each DragOver event inside a band scrolls by _scrollOffset.
        /// </summary>
        private static int _startScrollingAreaHeight = 30;
        private static int _scrollOffset = 10;
        /// <summary>
        /// Added to both cursor coordinates so the adorner sits 12 pixels below and to the right of
        /// the pointer.
        /// </summary>
        private static int _elementMargins = 12;
        /// <summary>
        /// If the pointer moved less than this horizontally, and the target and side are unchanged,
        /// DragOver skips redrawing the insert lines.
        /// </summary>
        private static double _mouseMoveThreshold = 1.0;
        /// <summary>
        /// Set when the press lands on a ScrollBar. It blocks any drag from starting until the next
        /// left press.
        /// </summary>
        private static bool _clickWasOnScrollbar = false;
        private static object? _draggedData = null;
        /// <summary>
        /// _lastTarget is cleared by ClearInsertLines and by DragLeave. _lastLineShownElement keeps
        /// the element whose line is visible so that line can still be hidden on Drop.
        /// </summary>
        private static FrameworkElement? _lastTarget = null;
        private static DragAdorner? _adorner = null;
        private static AdornerLayer? _adornerLayer = null;
        private static Point _startPoint = new ();
        private static bool _isDragging;
        private static bool _lastInsertLeft = false;
        private static Point _lastMousePos = new ();
        private static FrameworkElement? _lastLineShownElement = null;
        private static bool _lastLineWasLeft = false;
        public static void SetIsEnabled(DependencyObject element, bool value)
            => element.SetValue(IsEnabledProperty, value);

        public static bool GetIsEnabled(DependencyObject element)
            => (bool)element.GetValue(IsEnabledProperty);

        public static void SetDropCommand(DependencyObject element, System.Windows.Input.ICommand value)
            => element.SetValue(DropCommandProperty, value);

        public static System.Windows.Input.ICommand GetDropCommand(DependencyObject element)
            => (System.Windows.Input.ICommand)element.GetValue(DropCommandProperty);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not UIElements are ignored.
            if (d is UIElement element)
            {
                if ((bool)e.NewValue)
                {
                    element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    element.PreviewMouseMove += OnMouseMove;
                    element.PreviewDragOver += OnPreviewDragOver_UpdateAdorner;
                    element.DragOver += OnDragOver;
                    element.Drop += OnDrop;
                    element.DragLeave += OnDragLeave;
                }
                else
                {
                    element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                    element.PreviewMouseMove -= OnMouseMove;
                    element.PreviewDragOver -= OnPreviewDragOver_UpdateAdorner;
                    element.DragOver -= OnDragOver;
                    element.Drop -= OnDrop;
                    element.DragLeave -= OnDragLeave;
                }
            }
        }

        #region Drag & Drop

        /// <summary>
        /// A press on a scrollbar must not start an item drag. Otherwise the start point is
        /// recorded relative to the sender, the same coordinate space OnMouseMove measures against.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null && UIHelper.FindParent<ScrollBar>(originalSource as FrameworkElement) is ScrollBar)
            {
                _clickWasOnScrollbar = true;
                _isDragging = false;
                _draggedData = null;
            }
            else
            {
                _clickWasOnScrollbar = false;
                _startPoint = e.GetPosition(sender as IInputElement);
                _isDragging = false;
            }
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            if(_clickWasOnScrollbar)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            var container = sender as UIElement;
            Point currentPos = e.GetPosition(container);
            Vector diff = currentPos - _startPoint;

            // Once a drag has started, further moves are ignored. The flag is reset only by the
            // next left press.
            if (_isDragging) return;

            if (Math.Abs(diff.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) >= SystemParameters.MinimumVerticalDragDistance)
            {
                // The flag is set before the data lookup. A press on empty space therefore does
                // not retry on every move, and no drag starts until the next press.
                _isDragging = true;

                var draggedData = GetDataContextFromPoint(container, currentPos);
                if (draggedData == null)
                    return;                
                _draggedData = draggedData;

                // The drag visual is the nearest ContentPresenter ancestor of the hit. Without
                // one, the drag still runs but shows no adorner.
                var draggedVisual = GetDragVisual(container, currentPos);
                if (draggedVisual != null)
                {
                    _adornerLayer = AdornerLayer.GetAdornerLayer(container);
                    _adorner = new DragAdorner(container, draggedVisual, _adornerLayer);
                }

                // DoDragDrop blocks until the drop completes or is cancelled. The data is stored
                // under the runtime type of the dragged object. RemoveAdorner runs afterwards so
                // the adorner also disappears after a cancel.
                DragDrop.DoDragDrop(container, new DataObject(draggedData.GetType(), draggedData), DragDropEffects.Move);
                RemoveAdorner();
            }
        }

        private static void OnPreviewDragOver_UpdateAdorner(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {
                var pos = e.GetPosition(sender as IInputElement);
                _adorner.SetPosition(pos.X + _elementMargins, pos.Y + _elementMargins);

            }
        }
        private static void OnDragOver(object sender, DragEventArgs e)
        {
            // Only a ScrollViewer sender is handled. Any other sender returns without setting
            // Handled.
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            VirtualCanvasGallery? virtualCanvas = scrollViewer.FindChild<VirtualCanvasGallery?>();

            if (virtualCanvas == null)
            {
                return;
            }

            Point pos = e.GetPosition(virtualCanvas);
            // Only children with a non-null DataContext are candidates, since OnDrop looks up the
            // insert index by that DataContext.
            var dragElements = virtualCanvas.Children.OfType<FrameworkElement>()
                .Where(c => c.DataContext != null)
                .ToList();


            var (target, insertLeft) = FindClosestElementAndSide(pos, dragElements, virtualCanvas);

            // Example: the pointer moves from X 100.0 to 100.5 over the same item half, so the
            // lines are not redrawn but scrolling continues. _lastMousePos is not updated here, so
            // the next check still compares against the last full update.
            if ((Math.Abs(pos.X - _lastMousePos.X) < _mouseMoveThreshold) && (ReferenceEquals(target, _lastTarget) && insertLeft == _lastInsertLeft))
            {
                HandleAutoScroll(scrollViewer, e);
                e.Handled = true;
                return;
            }

            // When the pointer is no longer within vertical tolerance of any item, the previous
            // target and its line are kept. A drop in a gap then still uses the last insert
            // position. This path skips auto-scroll and Handled.
            if (target == null && _lastTarget != null)
            {
                return;
            }

            if (!ReferenceEquals(target, _lastTarget) || insertLeft != _lastInsertLeft)
            {
                if (_lastTarget != null)
                {
                    // ClearInsertLines also sets _lastTarget to null, which the two assignments
                    // below then replace.
                    ClearInsertLines(_lastTarget);
                }

                if (target != null)
                {
                    ShowInsertLine(target, insertLeft);
                    _lastTarget = target;
                    _lastInsertLeft = insertLeft;
                }
            }
            _lastMousePos = pos;
            HandleAutoScroll(scrollViewer, e);
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            // Worked example: if the last target's data is at index 3, a left-side drop gives 3
            // and a right-side drop gives 4. With no target, or no ItemsControl ancestor, the
            // index is -1.
            var dropCommand = GetDropCommand(sender as DependencyObject);
            int? insertTargetIndex = null;

            if (_lastTarget != null)
            {
                var itemsControl = FindItemsControl(_lastTarget);
                if (itemsControl != null)
                {
                    var lastData = _lastTarget.DataContext;
                    int idx = itemsControl.Items.IndexOf(lastData);
                    insertTargetIndex = _lastInsertLeft ? idx : idx + 1;
                }
            }

            var dragDropArgs = new Tuple<object?, int>(_draggedData, insertTargetIndex ?? -1);
            if (dropCommand != null && dropCommand.CanExecute(dragDropArgs))
            {
                dropCommand.Execute(dragDropArgs);
            }

            // Cleanup uses _lastLineShownElement because _lastTarget may already have been cleared
            // by DragLeave.
            ClearInsertLines(_lastLineShownElement);
            RemoveAdorner();
            _draggedData = null;
            _lastTarget = null;
            _lastLineShownElement = null;
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also fires when the pointer crosses into child elements. A position still
            // inside the sender's render bounds is therefore treated as not leaving.
            if (sender is UIElement leaveElement && new Rect(leaveElement.RenderSize).Contains(e.GetPosition(leaveElement)))
            {
                return;
            }
            if (_lastTarget != null)
            {
                // Forgetting the target makes a later drop report -1, unless DragOver picks a new
                // target first. _lastLineShownElement is left untouched.
                _lastTarget = null;
            }
        }

        /// <summary>
        /// Hides both lines of the given element. It always resets _lastTarget and _lastInsertLeft,
        /// whichever element is passed.
        /// </summary>
        private static void ClearInsertLines(FrameworkElement? element)
        {
            if (element == null)
            {
                return;
            }

            var leftLine = UIHelper.FindChild(element, _leftInsertLine);
            var rightLine = UIHelper.FindChild(element, _rightInsertLine);

            if (leftLine != null && leftLine.Visibility == Visibility.Visible)
            {
                leftLine.Visibility = Visibility.Hidden;
            }
            if (rightLine != null && rightLine.Visibility == Visibility.Visible)
            {
                rightLine.Visibility = Visibility.Hidden;
            }

            _lastTarget = null;
            _lastInsertLeft = false;
        }

        /// <summary>
        /// Lets outside code hide the currently shown line. Because it goes through
        /// ClearInsertLines, it also forgets the current target.
        /// </summary>
        public static void ClearInsertLinesStatic()
        {
            ClearInsertLines(_lastLineShownElement);
        }

        /// <summary>
        /// Walks up from the hit visual to the first FrameworkElement with a non-null DataContext.
        /// It returns null when nothing is hit or when that context is the container's own, which
        /// happens when the hit lands on background that inherits the gallery's context.
        /// </summary>
        private static object? GetDataContextFromPoint(UIElement container, Point point)
        {
            var hitTest = VisualTreeHelper.HitTest(container, point);
            DependencyObject? element = hitTest?.VisualHit;
            while (element != null && !((element as FrameworkElement)?.DataContext is object))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            var data = (element as FrameworkElement)?.DataContext;
            return ReferenceEquals(data, (container as FrameworkElement)?.DataContext) ? null : data;
        }

        private static void RemoveAdorner()
        {
            // Removal only happens when both the adorner and its layer were created, and both
            // fields are then cleared together.
            if (_adorner != null && _adornerLayer != null)
            {
                _adornerLayer.Remove(_adorner);
                _adorner = null;
                _adornerLayer = null;
            }
        }

        /// <summary>
        /// Walks up from the hit visual to the nearest ContentPresenter, or returns null if there
        /// is none.
        /// </summary>
        private static FrameworkElement? GetDragVisual(UIElement container, Point point)
        {
            var hitTest = VisualTreeHelper.HitTest(container, point);
            DependencyObject? element = hitTest?.VisualHit;
            while (element != null && !(element is ContentPresenter))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as FrameworkElement;
        }

        /// <summary>
        /// Walks visual parents until the first ItemsControl, returning null at the root.
        /// </summary>
        private static ItemsControl? FindItemsControl(DependencyObject element)
        {
            while (element != null)
            {
                if (element is ItemsControl itemsControl)
                    return itemsControl;
                element = VisualTreeHelper.GetParent(element);
            }

            return null;
        }
        /// <summary>
        /// Each child's bounds are widened by its left and right margins, with the height
        /// unchanged. Rows more than verticalTolerance above or below the pointer are skipped.
        /// Example: a child at X 100, width 200 and margins 6 spans 94 to 306 with center 200. A
        /// pointer at X 320 in that row gives distance 120 and inserts right.
        /// </summary>
        private static (FrameworkElement? target, bool insertLeft) FindClosestElementAndSide(Point pos, List<FrameworkElement> children, VirtualCanvasGallery virtualCanvas, double verticalTolerance = 10)
        {
            FrameworkElement? closestTarget = null;
            bool bestInsertLeft = false;
            double closestDist = double.MaxValue;

            foreach (var child in children)
            {

                var margin = child.Margin;
                var innerPoint = child.TranslatePoint(new Point(-margin.Left, 0), virtualCanvas);
                var innerSize = new Size(child.ActualWidth + margin.Left + margin.Right, child.ActualHeight);
                var inner = new Rect(innerPoint, innerSize);

                if (pos.Y < inner.Top - verticalTolerance || pos.Y > inner.Bottom + verticalTolerance)
                    continue;

                // The first child that contains the pointer wins at once. The side is chosen by
                // which half of it the pointer is in.
                if (inner.Contains(pos))
                    return (child, pos.X < inner.Left + inner.Width / 2);


                double centerX = inner.Left + inner.Width / 2;
                double dist = Math.Abs(pos.X - centerX);

                // Only horizontal distance to the center is compared, so an item in a neighboring
                // row inside the tolerance can win. On a tie, the earlier child is kept.
                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestTarget = child;
                    bestInsertLeft = pos.X < centerX;
                }
            }

            return (closestTarget, bestInsertLeft);
        }

        private static void ShowInsertLine(FrameworkElement element, bool insertToLeft)
        {
            // Nothing changes when the same element and side are requested again. Otherwise the
            // previous line is hidden first; that also nulls _lastTarget, which OnDragOver sets
            // again right after.
            if(ReferenceEquals(_lastLineShownElement,element) && _lastLineWasLeft == insertToLeft)
            {
                return;
            }
            ClearInsertLines(_lastLineShownElement);

            var leftLine = UIHelper.FindChild(element, _leftInsertLine);
            var rightLine = UIHelper.FindChild(element, _rightInsertLine);

            if (leftLine != null && rightLine != null)
            {
                leftLine.Visibility = insertToLeft ? Visibility.Visible : Visibility.Hidden;
                rightLine.Visibility = insertToLeft ? Visibility.Hidden : Visibility.Visible;
            }
            
            // The element is recorded even when its lines were not found, so a later clear targets
            // it.
            _lastLineShownElement = element;
            _lastLineWasLeft = insertToLeft;
        }

        /// <summary>
        /// Example: with a viewport of 600, a pointer at Y 580 (past 570) scrolls down 10 unless
        /// already at the bottom. A pointer at Y 20 scrolls up 10 unless the offset is 0. The speed
        /// depends on how often DragOver fires.
        /// </summary>
        private static void HandleAutoScroll(ScrollViewer scrollViewer, DragEventArgs e)
        {
            var pos = e.GetPosition(scrollViewer);

            if (pos.Y < _startScrollingAreaHeight && scrollViewer.VerticalOffset > 0)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - _scrollOffset);
            }
            else if (pos.Y > scrollViewer.ViewportHeight - _startScrollingAreaHeight &&
                     scrollViewer.VerticalOffset < scrollViewer.ExtentHeight - scrollViewer.ViewportHeight)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + _scrollOffset);
            }
        }
        #endregion
    }
}
