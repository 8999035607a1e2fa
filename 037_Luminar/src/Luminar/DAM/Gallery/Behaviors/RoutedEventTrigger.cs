/*
 * Event trigger that runs its actions when a chosen routed event reaches an element. When attached
 * to a behavior it listens on that behavior's element; anything that is not a FrameworkElement
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Luminar.DAM.Gallery.Behaviors
{
    public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
    {
        public RoutedEvent RoutedEvent { get; set; }
        protected override void OnAttached()
        {
            var behavior = AssociatedObject as Behavior;
            var associatedElement = AssociatedObject as FrameworkElement;

            if (behavior != null)
            {
                associatedElement = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
            }

            if (associatedElement == null)
            {
                throw new ArgumentException("Routed Event trigger can only be associated to framework elements");
            }

            if (RoutedEvent != null)
            {
                // RoutedEvent must be set before attaching, as a null value leaves no handler;
                // events already marked handled are not seen.
                associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
            }
        }

        void OnRoutedEvent(object sender, RoutedEventArgs args)
        {
            OnEvent(args);
        }

        protected override string GetEventName()
        {
            return RoutedEvent.Name;
        }
    }
}
