/*
 * Swallows the mouse wheel at the tunnelling stage so elements inside the attached one never see
 * it. It then raises a fresh bubbling MouseWheel event from the attached element, so its
 * ancestors, such as an outer scroll viewer, get the wheel input instead.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Luminar.DAM.Gallery.Behaviors
{
    public sealed class BubbleScrollEventBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
            base.OnDetaching();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled also stops WPF from raising the paired bubbling
            // MouseWheel for this input, so the manual raise below is the only one ancestors
            // receive.
            e.Handled = true;

            // The copy keeps the device, timestamp and delta; only the routed event changes, from
            // PreviewMouseWheel to MouseWheel.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            { RoutedEvent = UIElement.MouseWheelEvent };

            AssociatedObject.RaiseEvent(eventArg);
        }
    }
}
