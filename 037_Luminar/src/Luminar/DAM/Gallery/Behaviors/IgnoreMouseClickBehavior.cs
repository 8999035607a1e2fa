/*
 * Marks every left-button press on the attached element as handled, so it stops bubbling to
 * ancestors; handlers registered with handledEventsToo still see it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Luminar.DAM.Gallery.Behaviors
{
    /// <summary>
    /// Unsubscribing in OnDetaching pairs with OnAttached and keeps the element from holding the
    /// handler.
    /// </summary>
    public class IgnoreMouseClickBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            base.OnDetaching();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
