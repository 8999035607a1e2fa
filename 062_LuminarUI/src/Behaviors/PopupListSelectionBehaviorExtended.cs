/*
 * Adds to the base behavior a handler that closes the parent popup whenever the left mouse button
 * is released over the attached element.
 */
using System.Windows;
using System.Windows.Input;

namespace Luminar.UI.Behaviors
{
    public class PopupListSelectionBehaviorExtended : PopupListSelectionBehavior
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Uses the tunnelling preview event, so the popup still closes when a child item marks
            // the bubbling mouse-up as handled.
            AssociatedObject.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
            base.OnDetaching();
        }

        protected virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ParentPopup.IsOpen = false;
        }
    }
}
