using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors
{
    /// <summary>
    /// Closes the popup that holds the list when the list's selection changes.
    /// </summary>
    public class PopupListSelectionBehavior : Behavior<Selector>
    {
        /// <summary>
        /// The nearest popup above the list; found when the list is loaded.
        /// </summary>
        protected Popup ParentPopup { get; private set; }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DependencyObject element = AssociatedObject;
            while (element != null && element is not Popup)
            {
                // A popup's content is its logical child; its visual root has no visual parent.
                element = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element);
            }

            ParentPopup = element as Popup;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ParentPopup != null)
                ParentPopup.IsOpen = false;
        }
    }
}
