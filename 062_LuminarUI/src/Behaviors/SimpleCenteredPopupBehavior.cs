/*
 * Keeps a WPF Popup placed just to the right of TargetElement, centered vertically on it and kept
 * inside the main window's vertical range. Attaching subscribes to the popup's Opened and Closed
 * events and to the main window's location, size and state changes. Opening also subscribes to the
 * target's LayoutUpdated, and closing removes that handler. Each of these events, while the popup
 * is open, calls UpdatePopupPosition. That method works in device-independent screen coordinates
 * and applies the result through Absolute placement.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Common.Cursors;

namespace Luminar.UI.Behaviors
{
    public class SimpleCenteredPopupBehavior : Behavior<Popup>
    {
        /// <summary>
        /// The element the popup is aligned against; while it is null, positioning returns early
        /// and no LayoutUpdated handler is attached.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register(nameof(TargetElement), typeof(UIElement), typeof(SimpleCenteredPopupBehavior), new PropertyMetadata(null));
        public UIElement TargetElement
        {
            get => (UIElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }

        /// <summary>
        /// Added to the X position after the popup has been placed at the target's right edge; it
        /// is never clamped.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register(nameof(HorizontalOffset), typeof(double), typeof(SimpleCenteredPopupBehavior), new PropertyMetadata(0.0));
        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Added after vertical centering but before clamping to the window, so the clamp can
        /// cancel part of it.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register(nameof(VerticalOffset), typeof(double), typeof(SimpleCenteredPopupBehavior), new PropertyMetadata(0.0));
        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public PlacementMode CenteredPlacement { get; set; } = PlacementMode.Right;

        /// <summary>
        /// Captured once from Application.Current.MainWindow at attach time and not refreshed
        /// later; both window event handling and positioning depend on it.
        /// </summary>
        private Window _window;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Opened += OnOpened;
            AssociatedObject.Closed += OnClosed;

            // If there is no main window yet, no window events are hooked and UpdatePopupPosition
            // always returns early.
            _window = Application.Current.MainWindow;
            if (_window != null)
            {
                _window.LocationChanged += OnWindowChanged;
                _window.SizeChanged += OnWindowChanged;
                _window.StateChanged += OnWindowChanged;
            }
        }

        private void OnOpened(object sender, EventArgs e)
        {
            if (TargetElement != null)
            {
                // The layout handler is attached only between Opened and Closed, so target layout
                // passes trigger repositioning only while the popup can be seen.
                TargetElement.LayoutUpdated += OnTargetLayoutUpdated;
            }
            UpdatePopupPosition();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            if (TargetElement != null)
            {
                TargetElement.LayoutUpdated -= OnTargetLayoutUpdated;
            }
        }

        private void OnWindowChanged(object sender, EventArgs e)
        {
            if (AssociatedObject.IsOpen)
            {
                UpdatePopupPosition();
            }
        }

        private void OnTargetLayoutUpdated(object sender, EventArgs e)
        {
            if (AssociatedObject.IsOpen)
            {
                UpdatePopupPosition();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Opened -= OnOpened;
            AssociatedObject.Closed -= OnClosed;

            if (_window != null)
            {
                _window.LocationChanged -= OnWindowChanged;
                _window.SizeChanged -= OnWindowChanged;
                _window.StateChanged -= OnWindowChanged;
            }

            // Also removes the target handler here because the behavior can be detached while the
            // popup is still open.
            if (TargetElement != null)
            {
                TargetElement.LayoutUpdated -= OnTargetLayoutUpdated;
            }
        }

        private void UpdatePopupPosition()
        {
            if (TargetElement == null || AssociatedObject.Child == null || _window == null) return;

            var popup = AssociatedObject;
            var child = popup.Child;

            // Measuring with unlimited space gives the child's natural size even before the popup
            // has arranged it, and the vertical centering needs that height.
            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size popupDesiredSize = child.DesiredSize;

            // PointToScreen returns device pixels, so the window's device transform scale is used
            // to convert them back to DIPs. At 150% scaling M11 is 1.5, so a pixel X of 300
            // becomes 200. When the window has no composition target the scale stays at 1.
            var source = PresentationSource.FromVisual(_window);
            double dpiX = 1, dpiY = 1;
            if (source?.CompositionTarget != null)
            {
                dpiX = source.CompositionTarget.TransformToDevice.M11;
                dpiY = source.CompositionTarget.TransformToDevice.M22;
            }

            var targetPoint = TargetElement.PointToScreen(new Point(0, 0));
            double targetScreenX = targetPoint.X / dpiX;
            double targetScreenY = targetPoint.Y / dpiY;

            // Example: the target is at X 200 and Y 100 with a size of 100x40, the popup is 120
            // high and both offsets are 0. X is 200 + 100 = 300, and Y is 100 + (40 - 120) / 2 =
            // 60, which centers the popup on the target.
            double popupScreenX = targetScreenX + TargetElement.RenderSize.Width + this.HorizontalOffset;
            double popupScreenY = targetScreenY + (TargetElement.RenderSize.Height - popupDesiredSize.Height) / 2 + this.VerticalOffset;

            // Only the window's vertical extent is used; the horizontal position is never
            // constrained to the window.
            var windowPoint = _window.PointToScreen(new Point(0, 0));
            double windowScreenY = windowPoint.Y / dpiY;
            double windowScreenBottom = windowScreenY + _window.ActualHeight;

            // The top is clamped first and then the bottom. When the popup is taller than the
            // window, the bottom clamp wins and the popup extends above the window. Example: with
            // the window from Y 50 to 650 and a popup 120 high at Y 600, the bottom would be 720 >
            // 650, so Y becomes 530.
            if (popupScreenY < windowScreenY) popupScreenY = windowScreenY;
            if (popupScreenY + popupDesiredSize.Height > windowScreenBottom)
            {
                popupScreenY = windowScreenBottom - popupDesiredSize.Height;
            }

            // Absolute placement makes the offsets below screen coordinates instead of offsets
            // relative to a placement target.
            popup.Placement = PlacementMode.Absolute;
            popup.HorizontalOffset = popupScreenX;
            popup.VerticalOffset = popupScreenY;
        }
    }
}
