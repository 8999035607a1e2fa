/*
 * Keeps a ListBox scrolled to its selection. Each selection change scrolls the new selected item
 * into view, and a cleared selection on a hidden list scrolls it back to the top. The handler is
 * subscribed on attach and removed on detach, so it only runs while the behavior is attached.
 */
using System.Windows.Controls;
using Common.MVVM.Helper;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behavors
{
    /// <summary>
    /// Defines behavior for <see cref="ListBox"/> to be scrolled to selected item. 
    /// </summary>
    public class ListBoxScrollToSelectedItemBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// Cached on the first reset; while the lookup returns null, it is retried on each later
        /// reset.
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += ListBoxSelectionChanged;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= ListBoxSelectionChanged;
        }

        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                if (listBox.SelectedItem is { } selectedItem)
                {
                    AssociatedObject.ScrollIntoView(selectedItem);
                }
                else
                {
                    // A cleared selection on a visible list keeps its scroll position; only a
                    // hidden list is reset.
                    if (!listBox.IsVisible)
                    {
                        ResetScrollPosition();
                    }
                }
            }
        }

        private void ResetScrollPosition()
        {
            if (_scrollViewer == null)
            {
                _scrollViewer = UIHelper.FindChild<ScrollViewer>(AssociatedObject);
            }

            _scrollViewer?.ScrollToTop();
        }
    }
}
