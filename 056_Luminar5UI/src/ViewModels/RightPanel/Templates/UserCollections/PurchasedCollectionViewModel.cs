/*
 * Shows purchased template collections as a tab of nested view models, with each purchased
 * collection model from the templates provider becoming a PurchasedTemplateCollectionViewModel in
 * Children. The list is built in the constructor and refilled on navigation only when it is empty.
 * While the tab is active it listens to the template notifier, appending newly loaded purchased
 * collections and dropping deleted ones. Deleting a template removes it from its owning collection
 * and drops that collection once it is empty. AddCommand asks the loader for purchased
 * collections, and GetMoreTemplatesCommand opens the marketplace shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Special;
using Common.MVVM.Commands;
using Common.Settings;
using Common.Web.Helpers;
using Prism.Commands;
using Prism.Events;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public class PurchasedCollectionViewModel : BaseUserTemplatesTab<PurchasedTemplateCollectionViewModel>
    {
		private readonly ITemplatesProvider _templatesProvider;
		private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
		private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateNotifier _templateNotifier;
        private readonly ITemplateReporter _templateReporter;
        private ICommand _addCommand;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplateCollectionTabFactory _collectionTabFactory;
        private readonly IDialogCreator _dialogCreator;
        private readonly IEventAggregator _eventAggregator;
        private DelegateCommandBase _getMoreTemplatesCommand;
		/// <summary>
		/// Copied from the application info once, at construction; the setter raises change
		/// notification for bindings.
		/// </summary>
		private bool _isChineseVersion;
		public bool IsChineseVersion { get => _isChineseVersion; set => SetProperty(ref _isChineseVersion, value); }

        public override PresetCollectionType CollectionType => PresetCollectionType.Purchased;

        public UserTemplateCollectionModel TemplateCollectionModel { get; }

        /// <summary>
        /// Created on first access and cached, so bindings always receive the same command
        /// instance.
        /// </summary>
        public DelegateCommandBase GetMoreTemplatesCommand =>
            _getMoreTemplatesCommand ?? (_getMoreTemplatesCommand = new DelegateCommand(GetMoreTemplatesExecute));

        /// <summary>
        /// Created lazily in the same way; AsyncCommand runs the task from OnAdd with the handler
        /// returned by GetLogErrorHandler.
        /// </summary>
        public override ICommand AddCommand =>
            _addCommand ?? (_addCommand = new AsyncCommand(OnAdd, Common.Infrastructure.Common.Errors.ErrorHandlersFactory.GetLogErrorHandler()));

        /// <summary>
        /// The protected setter lets SortCollections swap in a freshly sorted collection instance.
        /// </summary>
        public override RangeObservableCollection<PurchasedTemplateCollectionViewModel> Children { get; protected set; } = new RangeObservableCollection<PurchasedTemplateCollectionViewModel>();

        public PurchasedCollectionViewModel(UserTemplateCollectionModel model, IEventAggregator eventAggregator,
            ITemplatesProvider templatesProvider, ITemplateNotifier templateNotifier, IDispatcher dispatcher,
            IUserCollectionTemplateFactory userCollectionTemplateFactory, IPurchasedTemplatesLoader purchasedTemplatesLoader,
            ITemplatesTabNavigator tabNavigator, ITemplateCollectionTabFactory collectionTabFactory,
            ITemplateReporter templateReporter, IDialogCreator dialogCreator,
            ICommonSettings settings, IApplicationInfo applicationInfo) : base(model, dispatcher, tabNavigator, templateNotifier, settings)
        {
            TemplateCollectionModel = model;
            _eventAggregator = eventAggregator;
			_templatesProvider = templatesProvider;
            _templateNotifier = templateNotifier;
            _templateReporter = templateReporter;
            _purchasedTemplatesLoader = purchasedTemplatesLoader;
			_userCollectionTemplateFactory = userCollectionTemplateFactory;
            _dispatcher = dispatcher;
            _tabNavigator = tabNavigator;
            _collectionTabFactory = collectionTabFactory;
            _dialogCreator = dialogCreator;
			IsChineseVersion = applicationInfo.IsChineseVersion;

			// Because Children is filled here, OnNavigateTo adds nothing unless the provider
			// returned no collections at construction or the list has since been emptied.
			var childrenCapture = GetTemplateCollections().Select(CreateChild);
			Children.AddRange(childrenCapture);
        }

        public override void OnNavigateTo()
        {
            // Each call adds one subscription per event. OnNavigateFrom must remove them, or a
            // repeat navigation attaches the handlers twice and every event is handled twice.
            _templateNotifier.PurchasedCategoryLoaded += OnPurchasedCategoryLoaded;
            _templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;
            // Select is lazy, so CreateChild runs only if AddRange below enumerates the sequence;
            // when Children already has items, no view models are built.
            var children = GetTemplateCollections().Select(CreateChild);
            if (!Children.Any())
            {
                Children.AddRange(children);
            }

            base.OnNavigateTo();
        }

        public override void OnNavigateFrom()
        {
            _templateNotifier.PurchasedCategoryLoaded -= OnPurchasedCategoryLoaded;
            _templateNotifier.TemplateCollectionDeleted -= OnTemplateCollectionDeleted;
            base.OnNavigateFrom();
        }

        protected override bool GetIsTemplatesTabVisible()
        {
            return true;
        }

        private Task OnAdd()
        {
            return _purchasedTemplatesLoader.LoadPurchasedTemplateCollectionAsync();
        }

        private void OnPurchasedCategoryLoaded(IReadOnlyCollection<INewTemplateCollectionModel> collections)
        {
            // Appending and re-sorting run together in one dispatched callback: the new
            // collections are added at the end, then SortChildren reorders the whole list.
            _dispatcher.BeginInvoke(() =>
            {
                foreach (var collection in collections)
                {
                    Children.Add(CreateChild(collection));
                }

                SortChildren();
            });
        }

        private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
        {
            // The lookup uses reference equality on the interface-typed model, so only the exact
            // instance a view model was built from matches; an unknown model is ignored.
            var viewModel = Children.FirstOrDefault(x => x.TemplateCollectionModel == model);
            if (viewModel != null)
            {
                Children.Remove(viewModel);
            }
        }

        protected override void OnTemplateDeleted(INewTemplateModel templateModel)
        {
            // Both lookups run at once on the current list, and if either finds nothing the
            // deletion is ignored.
            var template = FindTemplateByModel(templateModel);
            var collection = FindCollectionByTemplate(template);
            if (template != null && collection != null)
            {
                _dispatcher.BeginInvoke(() =>
                {
                    collection.Remove(template);
                    // A purchased collection with no templates left is removed from the tab, e.g.
                    // deleting the only template of a one-item collection removes that collection
                    // as well.
                    if (collection.Children.Count == 0)
                    {
                        Children.Remove(collection);
                    }
                });
            }
        }

        private BaseTemplateViewModel FindTemplateByModel(INewTemplateModel templateModel)
        {
            // Flattens the templates of every collection and returns the first whose model is the
            // same reference, or null.
            return Children.SelectMany(x => x.Children).FirstOrDefault(x => x.Model == templateModel);
        }

        private PurchasedTemplateCollectionViewModel FindCollectionByTemplate(BaseTemplateViewModel templateModel)
        {
            // Returns the first collection containing the template by Equals, or null when none
            // does.
            return Children.FirstOrDefault(x => x.Children.Any(y => y.Equals(templateModel)));
        }

        private PurchasedTemplateCollectionViewModel CreateChild(INewTemplateCollectionModel templateCollectionModel)
        {
            return new PurchasedTemplateCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator,
                _collectionTabFactory, _userCollectionTemplateFactory, _dialogCreator, _templateReporter);
        }

        private IEnumerable<INewTemplateCollectionModel> GetTemplateCollections()
        {
            return _templatesProvider.GetPurchasedCollections();
        }

        protected override void SortCollections()
        {
            // The comparer is set from the currently selected sort field and order menu items
            // before sorting; the third argument is passed as false.
            _presetCollectionComparer.SetComparerSettings(SortCollectionMenuItemSelected.PresetSortType, OrderTypeCollectionItemSelected.PresetSortType, false);
            var sortedChildren = Children.OrderBy<PurchasedTemplateCollectionViewModel, ITemplateCollectionViewModel>(x => x, _presetCollectionComparer);
            // OrderBy is lazy and is enumerated only when the new collection is built here.
            // Because the instance itself changes, RaisePropertyChanged is needed for bindings to
            // pick up the new list.
            Children = new RangeObservableCollection<PurchasedTemplateCollectionViewModel>(sortedChildren);
            RaisePropertyChanged(nameof(Children));
        }

        private void GetMoreTemplatesExecute()
        {
            // The shop request is published with a null payload, and the analytics event records
            // the name of this tab's collection model.
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(null);
            Analytics.Send(AnalyticsEventsEnum.VisitMarketplaceShop_from_Templates_Panel, TemplateCollectionModel.Name);
        }
    }
}
