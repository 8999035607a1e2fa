using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Common.MVVM.Helper;
using Luminar5.UI.Events.ArrangePanel;
using Luminar5.UI.Models;
using Vector = System.Windows.Vector;

namespace Luminar5.UI.Views.LeftPanel.Layers
{
    /// <summary>
    /// Automatically arranges child controls in the table organized by Order property.
    /// </summary>
    public class ArrangePanel : Panel
    {
        #region Public properties

        /// <summary>
        /// Gets or sets attached OrderProperty.
        /// </summary>
        public static readonly DependencyProperty OrderProperty = DependencyProperty.RegisterAttached(
            "Order", typeof(int), typeof(ArrangePanel), 
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Gets or sets the desired control position Rect in container.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
            "Position", typeof(Rect), typeof(ArrangePanel),
            new FrameworkPropertyMetadata(new Rect(double.NaN, double.NaN, double.NaN, double.NaN),
                FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Gets or sets desired position.
        /// </summary>
        public static readonly DependencyProperty DesiredPositionProperty = DependencyProperty.RegisterAttached(
            "DesiredPosition", typeof(Rect), typeof(ArrangePanel),
            new FrameworkPropertyMetadata(
                new Rect(double.NaN, double.NaN, double.NaN, double.NaN),
                OnDesiredPositionChanged));

        /// <summary>
        /// Order changed event.
        /// </summary>
        public static readonly RoutedEvent OrderChangedEvent = EventManager.RegisterRoutedEvent(
            "OrderChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ArrangePanel));

        #endregion

        #region Fields

        /// <summary>
        /// Added to the item height when clamping the dragged item to the top and bottom edges of
        /// the panel.
        /// </summary>
        private double _draggingObjectMargin = 10;
        private UIElement _draggingObject;
        private Vector _delta;
        private Point _startPosition;
        private int _startIndex;
        private bool _objectMoved;
        private double _draggingObjectHeight;
        /// <summary>
        /// Distance in pixels past the edge of the scroll viewer at which auto-scroll starts.
        /// </summary>
        private const int ScrollTolerance = 10;
        /// <summary>
        /// Each mouse move scrolls by this small offset, so auto-scroll only happens while the
        /// mouse keeps moving.
        /// </summary>
        private const float DragScrollStep = 0.1f;
        private readonly TableLayoutStrategy _strategy = new();
        private Size[] _measures;
        #endregion

        #region Constructors
        /// <summary>
        /// Mouse moves are tracked on the main window, so a drag continues after the pointer leaves
        /// the panel. If there is no main window yet, dragging never updates.
        /// </summary>
        public ArrangePanel()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.MouseMove += OnMouseMove;
            }
        }
        #endregion

        #region Events

        // Custom OrderChanged event.
        public event RoutedEventHandler OrderChanged
        {
            add => AddHandler(OrderChangedEvent, value);
            remove => RemoveHandler(OrderChangedEvent, value);
        }

        #endregion

        #region Overrides

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            StartReordering(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            StopReordering();
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_draggingObject != null)
            {
                if (e.LeftButton == MouseButtonState.Released)
                {
                    StopReordering();
                }
                else
                {
                    DoReordering(e);
                }
            }
        }

        /// <summary>
        /// While the button is held, leaving the panel does not end the drag; the main window's
        /// handler keeps tracking it.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            if (_draggingObject != null)
            {
                e.Handled = true;
                e.MouseDevice.Capture(null);
            }
            StopReordering();
            base.OnMouseLeave(e);
        }

        #endregion

        #region Private
        // Mouse down events.

        /// <summary>
        /// Start moving an element when mouse is press above the control.
        /// </summary>
        private void StartReordering(MouseEventArgs e)
        {
            // Store the position of the start position of mouse.
            _startPosition = e.GetPosition(this);
            // Find object that should be moved.
            _draggingObject = GetMyChildOfUiElement((UIElement)e.OriginalSource);

            // The cast assumes every direct child is a FrameworkElement.
            _draggingObjectHeight = ((FrameworkElement)_draggingObject).ActualHeight;

            _startIndex = GetOrder(_draggingObject);

            // Z index should be above than other object zindex.
            _draggingObject.SetValue(ZIndexProperty, 100);

            // Calculate difference of mouse position restpect to item position.
            var position = GetPosition(_draggingObject);
            // The offset from the cursor to the item's top-left keeps the item from jumping under
            // the cursor, e.g. an item at y=40 grabbed at y=55 gives a delta of -15.
            _delta = position.TopLeft - _startPosition;

            // Remove active animation.
            _draggingObject.BeginAnimation(PositionProperty, null);

            // Setting the current value locally after the animation stops freezes the item where
            // it is, instead of letting it snap back to its base value.
            SetPosition(_draggingObject, position);
        }

        /// <summary>
        /// Do reordering during mouse move event.
        /// Move object that should be moved.
        /// Change order.
        /// </summary>
        private void DoReordering(MouseEventArgs e)
        {
            e.Handled = true;

            ScrollPanel(e);

            // Calculate new order.
            var currentMousePosition = e.GetPosition(this);
            // The order follows the cursor, so MeasureOverride shifts the other items around the
            // gap.
            var index = _strategy.GetIndex(currentMousePosition);
            if (GetOrder(_draggingObject) != index)
            {
                SetOrder(_draggingObject, index);
            }

            // Change position of moving object.
            var pos = currentMousePosition + _delta;

            Rect rect;

            // Near the bottom, the item is clamped to the last slot. With a height of 30 and a
            // margin of 10, this triggers within 20 px of the bottom and places the item at
            // ActualHeight-40.
            if (currentMousePosition.Y > ActualHeight - (_draggingObjectHeight + _draggingObjectMargin) / 2)
            {
                rect = new Rect(new Point(0, ActualHeight - (_draggingObjectHeight + _draggingObjectMargin)), GetPosition(_draggingObject).Size);
            }
            else if (currentMousePosition.Y < (_draggingObjectHeight + _draggingObjectMargin) / 2)
            {
                rect = new Rect(new Point(0, 0), GetPosition(_draggingObject).Size);
            }
            else
            {
                // Only Y follows the cursor; X stays at 0, so the item moves vertically only.
                rect = new Rect(new Point(0, pos.Y), GetPosition(_draggingObject).Size);
            }

            SetPosition(_draggingObject, rect);
            _objectMoved = true;
        }

        /// <summary>
        /// Scrolls panel if currently dragged object is out of panel bounds.
        /// </summary>
        private void ScrollPanel(MouseEventArgs e)
        {
            var scrollViewer = UIHelper.FindParent<ScrollViewer>(this);
            if (scrollViewer == null)
            {
                return; 
            }

            var currentMousePosition = e.GetPosition(scrollViewer);

            if (currentMousePosition.Y < ScrollTolerance)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - DragScrollStep);
            }
            // The lower test is relative to the viewer's height plus the tolerance, so scrolling
            // down only starts once the pointer is below the viewer.
            if (currentMousePosition.Y > scrollViewer.ActualHeight + ScrollTolerance)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + DragScrollStep);
            }
        }

        /// <summary>
        /// When user release mouse, the reordering should be stopped.
        /// </summary>
        private void StopReordering()
        {
            if (_draggingObject == null)
            {
                return;
            }

            // Remove the custom z index.
            _draggingObject.ClearValue(ZIndexProperty);

            // A click without any movement keeps the original order and raises no event.
            if (_objectMoved)
            {
                // Calculate new order.
                var currentMousePosition = Mouse.GetPosition(this);
                var index = _strategy.GetIndex(currentMousePosition);

                SetOrder(_draggingObject, index);

                ReorderOthers();

                // OrderChanged is raised only when the final index differs from the starting one,
                // so dropping back in place stays silent.
                if (index != _startIndex)
                {
                    // Raise the order changed event.
                    var args = new ItemMovedEventArgs()
                    {
                        RoutedEvent = OrderChangedEvent,
                        Parameters = new ItemMoveParameters
                        {
                            Item = (_draggingObject as FrameworkElement)?.DataContext,
                            FromIndex = _startIndex,
                            ToIndex = index
                        }
                    };

                    RaiseEvent(args);
                }
            }

            // Rearrange the items.
            InvalidateMeasure();

            // Animate the items to the desired position.
            AnimateToPosition(_draggingObject, GetDesiredPosition(_draggingObject));

            // Clear dragging related fields.
            _draggingObject = null;
            _objectMoved = false;
        }

        /// <summary>
        /// Gets UIElement that is child of ContentPanel.
        /// </summary>
        private UIElement GetMyChildOfUiElement(UIElement e)
        {
            var element = e;
            // Walks up from the hit element to the direct child of this panel. If the hit element
            // is this panel itself, the walk returns the panel.
            var parent = (UIElement)VisualTreeHelper.GetParent(element);
            while (parent != null && parent != this)
            {
                element = parent;
                parent = (UIElement)VisualTreeHelper.GetParent(element);
            }
            return element;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // If we don't have any child controls, simply delegate to base class.
            if (Children.Count == 0)
            {
                return base.MeasureOverride(availableSize);
            }

            // Ensure all items have valid order.
            InitializeEmptyOrder();

            if (_draggingObject != null)
            {
                // While dragging, the other items are renumbered around the dragged item's current
                // order before positions are computed.
                ReorderOthers();
            }

            // Measure children, then calculate their desired positions.
            var measures = MeasureChildren();
            _strategy.Calculate(availableSize, measures);

            int i = -1;
            foreach (var child in Children
                .OfType<UIElement>()
                .OrderBy(GetOrder))
            {
                i++;
                // The dragged item keeps the position set by the mouse; only the others get new
                // targets, and those animate through OnDesiredPositionChanged.
                if (child != _draggingObject)
                {
                    SetDesiredPosition(child, _strategy.GetPosition(i));
                }
            }
            
            // Return our final size.
            return _strategy.ResultSize;
        }

        private Size[] MeasureChildren()
        {
            // Sizes are cached and refreshed only when the child count changes, so a child that
            // resizes without a count change keeps its old size.
            if (_measures == null || Children.Count != _measures.Length)
            {
                _measures = new Size[Children.Count];
                var constraint = new Size(double.PositiveInfinity, double.PositiveInfinity);
                foreach (UIElement child in Children)
                {
                    child.Measure(constraint);
                }

                var i = 0;
                foreach (var size in Children
                    .OfType<UIElement>()
                    .OrderBy(GetOrder)
                    .Select(ch => ch.DesiredSize))
                {
                    _measures[i] = size;
                    i++;
                }
            }
            return _measures;
        }

        private void ReorderOthers()
        {
            // Get order of dragged object.
            var order = GetOrder(_draggingObject);

            // Reorder other elements.
            int i = 0;
            // Order values become 0..n-1, and the slot equal to the dragged item's order is
            // skipped. For example, if the dragged item has order 1, the others become 0, 2, 3.
            foreach (var child in Children
                .OfType<UIElement>()
                .OrderBy(GetOrder))
            {
                if (i == order)
                {
                    i++;
                }
                if (child != _draggingObject)
                {
                    var childOrder = GetOrder(child);
                    if (i != childOrder)
                    {
                        SetOrder(child, i);
                    }
                    i++;
                }
            }
        }

        private void InitializeEmptyOrder()
        {
            // Find max order.
            var max = Children
                .OfType<UIElement>()
                .Max(ch => GetOrder(ch)) + 1;

            // Initialize items with unspecified order.
            foreach (var child in Children
                .OfType<UIElement>()
                .Where(child => GetOrder(child) == -1))
            {
                SetOrder(child, max);
                max++;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Different implementations for the dragged and not-dragged items.
            foreach (var child in Children
                .OfType<UIElement>()
                .OrderBy(GetOrder))
            {
                var childPosition = GetPosition(child);

                // Change item position to desired if it falls into singularity point.
                if (double.IsNaN(childPosition.Top))
                {
                    childPosition = GetDesiredPosition(child);
                }

                child.Arrange(childPosition);
            }

            return _strategy.ResultSize;
        }

        #endregion

        #region Static

        public static int GetOrder(DependencyObject obj)
        {
            return (int)obj.GetValue(OrderProperty);
        }

        public static void SetOrder(DependencyObject obj, int value)
        {
            obj.SetValue(OrderProperty, value);
        }

        public static Rect GetPosition(DependencyObject obj)
        {
            return (Rect)obj.GetValue(PositionProperty);
        }

        public static void SetPosition(DependencyObject obj, Rect value)
        {
            obj.SetValue(PositionProperty, value);
        }

        public static Rect GetDesiredPosition(DependencyObject obj)
        {
            return (Rect)obj.GetValue(DesiredPositionProperty);
        }

        public static void SetDesiredPosition(DependencyObject obj, Rect value)
        {
            obj.SetValue(DesiredPositionProperty, value);
        }

        /// <summary>
        /// Occurs when desired element position is changed.
        /// </summary>
        private static void OnDesiredPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Rect)e.NewValue;
            AnimateToPosition(d, p);
        }

        /// <summary>
        /// Creates animation of position using specified ending desired Rect.
        /// </summary>
        /// <param name="d">The element to animate.</param>
        /// <param name="desiredPosition">The desired position.</param>
        private static void AnimateToPosition(DependencyObject d, Rect desiredPosition)
        {
            var position = GetPosition(d);
            // The first placement is applied directly without animating, since a NaN start cannot
            // be interpolated.
            if (double.IsNaN(position.X))
            {
                SetPosition(d, desiredPosition);
                return;
            }

            // Calculate animation time using the longer distance moved by the TopLeft and BottomRight points.
            var duration = TimeSpan.FromMilliseconds(
                Math.Max(
                    (desiredPosition.TopLeft - position.TopLeft).Length,
                    (desiredPosition.BottomRight - position.BottomRight).Length) * 2);

            var rectAnimation = new RectAnimation(position, desiredPosition, duration)
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut },
                DecelerationRatio = 1
            };
            ((UIElement)d).BeginAnimation(PositionProperty, rectAnimation);
        }

        #endregion
    }
}
