/*
 * Makes Enter act like Tab in a TextBox by moving keyboard focus to the next element in tab order
 * when Return is pressed. OnAttached hooks the KeyDown handler and OnDetaching removes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Common.MVVM.Behaviors
{
    public class TextBoxEnterKeyNextFocusBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                base.OnAttached();
                // OnDetaching removes this same handler, so key presses stop reaching the behavior
                // once it is detached.
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
                base.OnDetaching();
            }
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // The sender is the TextBox that raised KeyDown. The pattern match gives a typed
            // reference for MoveFocus.
            if (sender is TextBox targetTextBox)
            {
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    // Creating a FocusNavigationDirection object and setting it to a
                    // local field that contains the direction selected.
                    FocusNavigationDirection focusDirection = FocusNavigationDirection.Next;

                    // MoveFocus takes a TraveralReqest as its argument.
                    TraversalRequest request = new TraversalRequest(focusDirection);

                    // Next follows the tab order. e.Handled is left false, so the key press still
                    // reaches later handlers.
                    targetTextBox.MoveFocus(request);
                }
            }
        }
    }
}
