/*
 * Brings the header of the nearest enclosing AnimatedExpander into view whenever the tab selection
 * changes, caching that expander after the first lookup.
 */
using Common.MVVM.Helper;
using Common.UI.Controls;
using Microsoft.Xaml.Behaviors;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Luminar5.UI.Behaviors
{
	public class ScrollIntoViewSelectedTabBehavior : Behavior<TabControl>
	{
		private AnimatedExpander _animatedExpander;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.SelectionChanged += OnSelectionChanged;
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from selectors nested in tab content; only the
			// TabControl's own changes count.
			if (e.OriginalSource is not TabControl)
			{
				return;
			}
			
			_animatedExpander ??= UIHelper.FindParent<AnimatedExpander>(sender as System.Windows.UIElement);
			_animatedExpander?.AutoBringHeaderIntoView();
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.SelectionChanged -= OnSelectionChanged;
		}
	}
}
