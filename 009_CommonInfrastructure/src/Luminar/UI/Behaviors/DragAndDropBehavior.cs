using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors
{
    /// <summary>
    /// Drop area of an element: while a drag it accepts is over the element, the element returned by
    /// <see cref="GetElement"/> goes to its "DragOver" visual state, and back to "Normal" when the drag
    /// leaves or drops; a drag it refuses shows no drop effect. The drop itself is left to the
    /// element's own handlers.
    /// </summary>
    public class DragAndDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Whether the dragged data may be dropped here; every drag by default.
        /// </summary>
        public virtual bool CanDrag(DragEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// The element whose visual state shows the drag; the element the event was raised on by
        /// default.
        /// </summary>
        public virtual FrameworkElement GetElement(object sender)
        {
            return sender as FrameworkElement;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += OnDragOver;
            AssociatedObject.DragOver += OnDragOver;
            AssociatedObject.DragLeave += OnDragEnded;
            AssociatedObject.Drop += OnDragEnded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DragEnter -= OnDragOver;
            AssociatedObject.DragOver -= OnDragOver;
            AssociatedObject.DragLeave -= OnDragEnded;
            AssociatedObject.Drop -= OnDragEnded;
            base.OnDetaching();
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            if (CanDrag(e))
            {
                GoToState(sender, "DragOver");
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDragEnded(object sender, DragEventArgs e)
        {
            GoToState(sender, "Normal");
        }

        private void GoToState(object sender, string state)
        {
            FrameworkElement element = GetElement(sender);
            if (element != null)
            {
                VisualStateManager.GoToElementState(element, state, true);
            }
        }
    }
}
