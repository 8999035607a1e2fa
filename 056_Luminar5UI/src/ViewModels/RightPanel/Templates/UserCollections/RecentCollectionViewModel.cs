/*
 * Shows the recently used template collections as a tab whose children are
 * TemplateCollectionViewModel wrappers, newest CreationDate first. Navigating to the tab
 * subscribes to three notifier events and fills Children once. Navigating away unsubscribes from
 * them. When the membership or purchased categories finish loading, the whole list is rebuilt from
 * the provider on the dispatcher and the old wrappers are disposed. A deleted collection is
 * removed by Guid, and user sorting replaces the Children instance with a comparer-ordered copy.
 */
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Settings;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Utils;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.Sorting;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
	public class RecentCollectionViewModel : BaseUserTemplatesTab<TemplateCollectionViewModel>
	{
		private readonly IDispatcher _dispatcher;
		private readonly IDialogCreator _dialogCreator;
		private readonly ITemplatesTabNavigator _tabNavigator;
		private readonly ITemplateCollectionTabFactory _collectionTabFactory;
		private readonly ITemplatesProvider _templatesProvider;
		private readonly ITemplateNotifier _templateNotifier;
		private readonly ITemplateReporter _templateReporter;

		public UserTemplateCollectionModel TemplateCollectionModel { get; }
		/// <summary>
		/// Starts empty, so OnNavigateTo can tell a first visit, which fills it, from a return,
		/// which keeps the existing wrappers; SortChildren later swaps in a new instance.
		/// </summary>
		public override RangeObservableCollection<TemplateCollectionViewModel> Children { get; protected set; } = new RangeObservableCollection<TemplateCollectionViewModel>();

		public RecentCollectionViewModel(UserTemplateCollectionModel model, ITemplateNotifier templateNotifier, IDispatcher dispatcher, ITemplatesProvider templatesProvider, ITemplatesTabNavigator tabNavigator,
			ITemplateCollectionTabFactory collectionTabFactory, IDialogCreator dialogCreator, ITemplateReporter templateReporter, ICommonSettings settings) : base(model, dispatcher, tabNavigator, templateNotifier, settings)
		{
			TemplateCollectionModel = model;
			_templatesProvider = templatesProvider;
			_dispatcher = dispatcher;
			_dialogCreator = dialogCreator;
			_tabNavigator = tabNavigator;
			_templateNotifier = templateNotifier;
			_templateReporter = templateReporter;
			_collectionTabFactory = collectionTabFactory;
		}

		public override void OnNavigateTo()
		{
			base.OnNavigateTo();
			_templateNotifier.XMembershipCategoryLoaded += OnUpdateRecentPresets;
			_templateNotifier.PurchasedCategoryLoaded += OnUpdateRecentPresets;
			_templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;

			// The provider call runs now, but Select and OrderByDescending are deferred, so
			// CreateChild only runs if AddRange enumerates the query; on a repeat visit no new
			// wrappers are built.
			var children = GetTemplateCollections().Select(CreateChild).OrderByDescending(x => x.TemplateCollectionModel.CreationDate);
			if (!Children.Any())
			{
				Children.AddRange(children);
			}
		}

		public override void OnNavigateFrom()
		{
			// Unsubscribing with the same method groups removes the handlers added in
			// OnNavigateTo, so a tab that is not shown no longer rebuilds or removes children.
			_templateNotifier.XMembershipCategoryLoaded -= OnUpdateRecentPresets;
			_templateNotifier.PurchasedCategoryLoaded -= OnUpdateRecentPresets;
			_templateNotifier.TemplateCollectionDeleted -= OnTemplateCollectionDeleted;

			base.OnNavigateFrom();
		}

		private void OnUpdateRecentPresets(IReadOnlyCollection<INewTemplateCollectionModel> collection)
		{
			// The event payload is not used; the recent list is re-read from the provider here,
			// while wrapper creation and sorting wait until AddRange enumerates inside the
			// dispatcher callback.
			var children = GetTemplateCollections().Select(CreateChild).OrderByDescending(x => x.TemplateCollectionModel.CreationDate);
			_dispatcher.BeginInvoke(() =>
			{
				// Old wrappers are disposed before the list is cleared because they are dropped
				// entirely rather than reused.
				Children.ForEachNullSafe(x => x.Dispose());
				Children.Clear();
				Children.AddRange(children);
			});
		}

		private IEnumerable<INewTemplateCollectionModel> GetTemplateCollections()
		{
			return _templatesProvider.GetRecentCollections();
		}

		private TemplateCollectionViewModel CreateChild(INewTemplateCollectionModel templateCollectionModel)
		{
			return new TemplateCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator, _collectionTabFactory, _dialogCreator, _templateReporter);
		}

		protected override bool GetIsTemplatesTabVisible()
		{
			return false;
		}

		protected override void SortChildren()
		{
			// The comparer is set from the currently selected sort and order menu items, with
			// false as its third setting.
			_presetCollectionComparer.SetComparerSettings(SortCollectionMenuItemSelected.PresetSortType,
				OrderTypeCollectionItemSelected.PresetSortType,
				false);

			var templateCollectionViewModels = Children.OrderBy(x => x, _presetCollectionComparer);
			// A new collection is assigned instead of reordering in place, so the property-changed
			// notification is what lets bindings pick up the new instance; this order replaces the
			// creation-date order set on navigation.
			Children = new RangeObservableCollection<TemplateCollectionViewModel>(templateCollectionViewModels);
			RaisePropertyChanged(nameof(Children));
		}

		private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
		{
			// Match is by Guid; a deleted model that was never shown is ignored, and the removed
			// view model is not disposed here.
			var view = Children.FirstOrDefault(x => x.TemplateCollectionModel.Guid == model.Guid);
			if (view != null)
				Children.Remove(view);
		}

		/// <summary>
		/// Deleting a single template needs no action here; only collection deletions change this
		/// tab.
		/// </summary>
		protected override void OnTemplateDeleted(INewTemplateModel templateModel)
		{
		}
	}
}
