/*
 * Finds controls of the templates panel in the live visual tree by matching their data context,
 * waiting up to ten seconds for them to appear. ScrollToTemplateAsync scrolls a template's toggle
 * button into view, and WaitTemplatesLoadedAsync completes once a TemplatesTabPage is found. Both
 * go through one private search that applies the shared timeout.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Common.MVVM.Helper;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Luminar5.UI.Views.RightPanel.Templates;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    public static class TemplatesNavigationHelper
    {
		/// <summary>
		/// A zero-size rect 100 units below the control's top, so BringIntoView scrolls that point
		/// of the control into view.
		/// </summary>
		private static readonly Rect VerticalOffsetRect = new Rect(0, VerticalOffset, 0, 0);

        private const int VerticalOffset = 100;
        private const int DefaultScrollingTimeoutSeconds = 10;
	    public static async Task<bool> ScrollToTemplateAsync(INewTemplateModel templateModel)
	    {
		    // Favorite entries show the same model, so they are excluded here; only the template
		    // in its own collection is matched.
		    ToggleButton templateControl = await FindChildAsync<ToggleButton, BaseTemplateViewModel>(
			    (vm, _) => vm.Model == templateModel && vm is not FavoriteTemplateViewModel).KeepContext();
		    templateControl?.BringIntoView(VerticalOffsetRect);
		    // Returns false when the search yields no control.
		    return templateControl != null;
	    }

	    public static Task WaitTemplatesLoadedAsync()
		    => FindChildAsync<TemplatesTabPage, TemplatesTabViewModel>();

	    private static Task<TControl> FindChildAsync<TControl, TDataContext>() where TControl : FrameworkElement where TDataContext : ObservableItem
		    => FindChildAsync<TControl, TDataContext>((_, _) => true); 

		private static Task<TControl> FindChildAsync<TControl, TDataContext>(Func<TDataContext, TControl, bool> predicate) 
		    where TControl : FrameworkElement 
		    where TDataContext : ObservableItem
	    {
		    // Ten seconds becomes 10000 milliseconds, the value passed to UIHelper.FindChildAsync.
		    int timeout = (int)TimeSpan.FromSeconds(DefaultScrollingTimeoutSeconds).TotalMilliseconds;
		    return UIHelper.FindChildAsync(predicate, timeout);
	    }
    }
}
