/*
 * Lets the user resize a floating panel by dragging up to eight named thumb handles, within fixed
 * size limits and a margin from the container edges. On load it finds the nearest enclosing
 * UserControl, takes that control's visual parent as the bounding container, and picks up any
 * CanvasContentPositionBehavior attached to the control. It then hooks the thumbs it can find by
 * name. A drag start records the active thumb, and each delta recomputes width, height and canvas
 * offsets. The drag end sends the size to a bound command and passes the expanded size and
 * relative position to the position behavior.
 */
using Luminar.UI.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors
{
    public class AiAssistantResizeBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Bindable command that the drag end runs with the final width and height as a Size, when
        /// it is set.
        /// </summary>
        public static readonly DependencyProperty SaveAiAssistantSizeCommandProperty =
            DependencyProperty.Register(nameof(SaveAiAssistantSizeCommand), typeof(ICommand), typeof(AiAssistantResizeBehavior));

        private FrameworkElement _aiAssistantView;
        private FrameworkElement _container;
        /// <summary>
        /// Thumb being dragged, set on drag start and cleared on drag end; deltas do nothing while
        /// it is null.
        /// </summary>
        private Thumb _activeHandle;
        private CanvasContentPositionBehavior _positionBehavior;

        public ICommand SaveAiAssistantSizeCommand
        {
            get => (ICommand)GetValue(SaveAiAssistantSizeCommandProperty);
            set => SetValue(SaveAiAssistantSizeCommandProperty, value);
        }

        /// <summary>
        /// Gap kept between the panel and the container edges, in the same device-independent units
        /// as the size bounds below.
        /// </summary>
        private const double SafeMargin = 12;
        private const double MinWidth = 320;
        private const double MinHeight = 400;
        private const double MaxWidth = 620;
        private const double MaxHeight = 540;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
        }

        /// <summary>
        /// Without an enclosing UserControl this returns before hooking any thumb, so resizing does
        /// nothing.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _aiAssistantView = GetViewParent();
            if (_aiAssistantView == null)
                return;

            // The view's visual parent bounds the drag; if it is not a FrameworkElement, every
            // container check below is skipped.
            _container = VisualTreeHelper.GetParent(_aiAssistantView) as FrameworkElement;
            _positionBehavior = Interaction
                .GetBehaviors(_aiAssistantView)
                .OfType<CanvasContentPositionBehavior>()
                .FirstOrDefault();

            Attach("ResizeTop");
            Attach("ResizeBottom");
            Attach("ResizeLeft");
            Attach("ResizeRight");

            Attach("ResizeTopLeft");
            Attach("ResizeTopRight");
            Attach("ResizeBottomLeft");
            Attach("ResizeBottomRight");
        }

        private void Attach(string name)
        {
            // Names are looked up in the associated element's name scope; a missing name or a
            // non-Thumb element is skipped.
            if (AssociatedObject.FindName(name) is Thumb thumb)
            {
                thumb.DragStarted += OnResizeStart;
                thumb.DragDelta += OnResizeDelta;
                thumb.DragCompleted += OnResizeEnd;
            }
        }

        private void OnResizeStart(object sender, DragStartedEventArgs e)
        {
            _activeHandle = sender as Thumb;
            e.Handled = true;
        }

        private void OnResizeDelta(object sender, DragDeltaEventArgs e)
        {
            if (_aiAssistantView == null || _activeHandle == null)
                return;

            // NOTE: AiAssistant Window has explicit width and height while collapsed
            double w = GetCurrentSize(AssociatedObject.Width, AssociatedObject.ActualWidth);
            double h = GetCurrentSize(AssociatedObject.Height, AssociatedObject.ActualHeight);

            // An unset Canvas.Left or Canvas.Top reads as NaN and is treated as 0.
            double left = Canvas.GetLeft(_aiAssistantView);
            double top = Canvas.GetTop(_aiAssistantView);
            if (double.IsNaN(left)) left = 0;
            if (double.IsNaN(top)) top = 0;

            // Each edge block below runs when the handle's value carries that edge's flag, so a
            // corner value can drive two blocks; Left runs before Right and Top before Bottom on
            // the same working w and h.
            ResizeThumb pos = GetHandlePosition(_activeHandle);
            double dx = e.HorizontalChange;
            double dy = e.VerticalChange;

            if (pos.HasFlag(ResizeThumb.Left))
            {
                // Stop resizing left
                if (left <= SafeMargin && dx < 0)
                    dx = 0;

                // Dragging the left edge keeps the right edge fixed: w 400, left 100 and dx -50
                // give width 450 and left 50, so the right edge stays at 500.
                double newWidth = w - dx;
                newWidth = Math.Clamp(newWidth, MinWidth, MaxWidth);

                // If the fixed right edge would put the left side inside the margin, left is
                // pinned to the margin and the width is whatever fits: left 20, w 400 and dx -30
                // give width 408 and left 12, so the right edge stays at 420.
                if (left + w - newWidth < SafeMargin)
                {
                    newWidth = w - (SafeMargin - left);
                    left = SafeMargin;
                }
                else
                {
                    left += (w - newWidth);
                }

                w = newWidth;
            }

            if (pos.HasFlag(ResizeThumb.Right))
            {
                // Stop resizing right
                if (_container != null && left + w >= _container.ActualWidth - SafeMargin && dx > 0)
                    dx = 0;

                w = Math.Clamp(w + dx, MinWidth, MaxWidth);
            }

            if (pos.HasFlag(ResizeThumb.Top))
            {
                // Stop resizing top
                if (top <= SafeMargin && dy < 0)
                    dy = 0;

                double newHeight = h - dy;
                newHeight = Math.Clamp(newHeight, MinHeight, MaxHeight);

                if (top + h - newHeight < SafeMargin)
                {
                    newHeight = h - (SafeMargin - top);
                    top = SafeMargin;
                }
                else
                {
                    top += (h - newHeight);
                }

                h = newHeight;
            }

            if (pos.HasFlag(ResizeThumb.Bottom))
            {
                // Growth is limited to the room above the container's bottom margin, and with no
                // container the full delta applies. Container 800, top 100 and h 500 leave 188 of
                // room, so dy 250 adds 188 and the result then clamps to 540.
                double availableHeight = _container != null
                    ? _container.ActualHeight - SafeMargin - top - h
                    : dy;
                double appliedDy = Math.Min(dy, availableHeight);
                h = Math.Clamp(h + appliedDy, MinHeight, MaxHeight);
            }

            if (_container != null)
            {
                // Keeps the panel at least SafeMargin from each edge, and from the bottom the
                // larger of SafeMargin and the position behavior's offset. If the container is too
                // small, the outer Max pins the panel to the top-left margin.
                double bottomOffset = Math.Max(SafeMargin, _positionBehavior?.EffectiveBottomOffset ?? 0);
                left = Math.Max(SafeMargin, Math.Min(left, _container.ActualWidth - w - SafeMargin));
                top = Math.Max(SafeMargin, Math.Min(top, _container.ActualHeight - h - bottomOffset));
            }

            // The size is set on the associated element, while the canvas offsets are set on the
            // view.
            AssociatedObject.Width = w;
            AssociatedObject.Height = h;

            Canvas.SetLeft(_aiAssistantView, left);
            Canvas.SetTop(_aiAssistantView, top);

            // Marks the drag handled so the routed event stops here.
            e.Handled = true;
        }

        private void OnResizeEnd(object sender, DragCompletedEventArgs e)
        {
            _activeHandle = null;
            SaveAiAssistantSizeCommand?.Execute(new Size(AssociatedObject.Width, AssociatedObject.Height));

            // NOTE: Save Ai Assistant position relative to expanded size
            if (_positionBehavior != null && _positionBehavior.IsContentVisible)
            {
                // Only while the position behavior reports visible content; the relative offset is
                // the fraction of free travel, so container 1000, view 400 and left 300 give 0.5.
                _positionBehavior.ExpandedWidth = _aiAssistantView.ActualWidth;
                _positionBehavior.ExpandedHeight = _aiAssistantView.ActualHeight;
                _positionBehavior.RelativeLeft = Canvas.GetLeft(_aiAssistantView) / (_container.ActualWidth - _aiAssistantView.ActualWidth);
                _positionBehavior.RelativeTop = Canvas.GetTop(_aiAssistantView) / (_container.ActualHeight - _aiAssistantView.ActualHeight);
            }

            e.Handled = true;
        }

        /// <summary>
        /// NaN means no explicit size was set, so the laid-out size is used instead.
        /// </summary>
        private double GetCurrentSize(double explicitSize, double actualSize)
        {
            if (!double.IsNaN(explicitSize))
                return explicitSize;

            return actualSize;
        }

        /// <summary>
        /// Walks up the visual parents to the first UserControl, starting with the associated
        /// element itself, and returns null when none is found.
        /// </summary>
        private FrameworkElement GetViewParent()
        {
            var parent = AssociatedObject;
            while (parent != null)
            {
                if (parent is System.Windows.Controls.UserControl)
                    return parent;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }
            return parent;
        }

        /// <summary>
        /// Maps a thumb's Name to its edge or corner; a null thumb or an unknown name gives None.
        /// </summary>
        private ResizeThumb GetHandlePosition(Thumb thumb)
        {
            if (thumb == null) return ResizeThumb.None;

            return thumb.Name switch
            {
                "ResizeLeft" => ResizeThumb.Left,
                "ResizeRight" => ResizeThumb.Right,
                "ResizeTop" => ResizeThumb.Top,
                "ResizeBottom" => ResizeThumb.Bottom,
                "ResizeTopLeft" => ResizeThumb.TopLeft,
                "ResizeTopRight" => ResizeThumb.TopRight,
                "ResizeBottomLeft" => ResizeThumb.BottomLeft,
                "ResizeBottomRight" => ResizeThumb.BottomRight,
                _ => ResizeThumb.None
            };
        }
    }
}
