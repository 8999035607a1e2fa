/*
 * Makes a TextBox give up keyboard focus. Return or Escape moves focus to the next element in tab
 * order, and every LostFocus clears keyboard focus. The handlers are added in OnAttached and
 * removed in OnDetaching in matching pairs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Common.MVVM.Behaviors
{
    public class TextBoxLostFocusBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
            AssociatedObject.LostFocus += OnLostFocus;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= OnKeyDown;
            AssociatedObject.LostFocus -= OnLostFocus;
            base.OnDetaching();
        }

        private void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // This runs on every LostFocus, whatever the cause, including focus moved away by
            // OnKeyDown.
            ClearFocus();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return ||
                e.Key == Key.Return ||
                e.Key == Key.Escape)
            {
                // Creating a FocusNavigationDirection object and setting it to a
                // local field that contains the direction selected.
                FocusNavigationDirection focusDirection = FocusNavigationDirection.Next;

                // MoveFocus takes a TraveralReqest as its argument.
                TraversalRequest request = new TraversalRequest(focusDirection);

                // Escape is handled the same way as Return here, and e.Handled stays false.
                AssociatedObject.MoveFocus(request);
            }
        }

        private void ClearFocus()
        {
            // Keyboard.ClearFocus removes keyboard focus from whichever element holds it, not only
            // from this TextBox.
            Keyboard.ClearFocus();
        }
    }
}
