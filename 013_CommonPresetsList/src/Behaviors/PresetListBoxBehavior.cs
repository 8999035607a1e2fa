/*
 * Attached to a ListBox, this behavior turns mouse-wheel input into horizontal scrolling of the
 * list's inner ScrollViewer. After each selection change it also scrolls so the item after the
 * selection is visible, or scrolls to the right end when the last item is selected. Both handlers
 * share the ScrollViewer, which is looked up once and cached in a field.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;
using Common.MVVM.Helper;

namespace Common.PresetsList.Behaviors
{
	public class PresetListBoxBehavior : Behavior<ListBox>
	{
		private ScrollViewer _associateScroll;

		protected override void OnAttached()
		{
			base.OnAttached();			

			this.AssociatedObject.PreviewMouseWheel += PreviewOnMouseWheel;
			this.AssociatedObject.SelectionChanged += OnSelectionChanged;
		}

		protected override void OnDetaching()
		{
			this.AssociatedObject.PreviewMouseWheel -= PreviewOnMouseWheel;
			this.AssociatedObject.SelectionChanged -= OnSelectionChanged;
			base.OnDetaching();
		}		

		private ScrollViewer GetAssociateScroll(ListBox list)
		{
			_associateScroll = _associateScroll ?? UIHelper.FindChild<ScrollViewer>(list);

			return _associateScroll;
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			var list = sender as ListBox;
			// Deferred through the dispatcher so the scrolling runs after the new selection has
			// been applied and laid out.
			list.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				list.UpdateLayout();
				if (list.SelectedItem != null)
				{
					var scroll = this.GetAssociateScroll(list);

					var nextIndex = list.SelectedIndex;
					if (nextIndex >= 0 && nextIndex < list.Items.Count - 1)
					{
						list.UpdateLayout();
						list.ScrollIntoView(list.SelectedItem);
						list.UpdateLayout();
						list.ScrollIntoView(list.Items[nextIndex + 1]);
					}

					if (nextIndex == list.Items.Count - 1)
					{
						scroll?.ScrollToRightEnd();
					}
				}
			}));
		}

		private void PreviewOnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var listbox = sender as ListBox;
			if (listbox == null)
			{
				return;
			}

			// A positive wheel delta lowers the horizontal offset. For example, offset 300 and
			// delta 120 give 180.
			this.GetAssociateScroll(listbox)?.ScrollToHorizontalOffset(this._associateScroll.ContentHorizontalOffset - e.Delta);
		}
	}
}
