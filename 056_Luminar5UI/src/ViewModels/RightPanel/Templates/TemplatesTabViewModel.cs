/*
 * Drives the templates tab. It exposes the category list (first entry as the top item, the next
 * seven as top items), the suggested "for you" collections, the marketplace arrivals and the two
 * newest membership or purchased collections. Events from the notifier and the asset loader that
 * are attached in the constructor stay attached across navigation. Favorite, deletion and
 * suggestion events are attached in OnNavigateTo and removed in OnNavigateFrom. Each incoming
 * event rebuilds one or more of these lists, replacing the collection instead of editing it, and
 * refreshes user-collection visibility.
 */
using Common.Core.Images.Base;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Base;
using Common.Web;
using Common.Web.Enums;
using Common.Web.Helpers;
using Common.Web.Helpers.APIHelper;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Web.UI.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar4;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
    public class TemplatesTabViewModel : BaseTemplatesTab
    {
        /// <summary>
        /// TopItems skips the first entry, which is TopItem, and takes up to this many. With 10
        /// items, TopItem is index 0, TopItems are indices 1 to 7, and 8 and 9 appear only in
        /// AllCategoriesItems.
        /// </summary>
        private const int TopItemsCount = 7;

        private readonly ISuggestedItemsProvider<INewTemplateCollectionModel> _suggestedItemsProvider;
        private readonly ITemplateNotifier _templateNotifier;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesViewModelsFactory _factory;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Replaced as a whole list; CleanSuggestedTemplates disposes the previous elements before
        /// it is dropped.
        /// </summary>
        private List<ITemplateCollectionViewModel> _forYouItems;
        /// <summary>
        /// The last suggested collection instance applied, kept so OnSuggestedItemsChanged can
        /// ignore the same instance arriving again.
        /// </summary>
        private IReadOnlyCollection<INewTemplateCollectionModel> _suggestedModels;
        private DelegateCommandBase _getMoreTemplatesCommand;
        private DelegateCommand _showAllMarketplaceTemplates;
        private ObservableCollection<NewMarketplaceTemplateViewModel> _marketplaceArrivals;
        private ObservableCollection<ITemplateCollectionViewModel> _recentlyAddedTemplates;
        private readonly ITemplateCollectionTabFactory _collectionTabFactory;
        private DelegateCommand _showAllRecentTemplates;
        private readonly IMarketplaceLoader _marketplaceLoader;
        private readonly IAssetsLoader _assetsLoader;
        private readonly ILicenseChecker _licenseChecker;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ITemplateReporter _templateReporter;
        private readonly IDialogCreator _dialogCreator;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private bool _isChineseVersion;
        private bool _isSeeAllRecentVisible;

        public List<ITemplatesTabItemViewModel> Items { get; }

        public List<ITemplateCollectionViewModel> ForYouItems
        {
            get => _forYouItems;
            private set => SetProperty(ref _forYouItems, value);
        }
        
        public bool IsSeeAllRecentVisible
        {
            get => _isSeeAllRecentVisible;
            private set => SetProperty(ref _isSeeAllRecentVisible, value);
        }

        public bool IsChineseVersion
        {
            get => _isChineseVersion;
            set => SetProperty(ref _isChineseVersion, value);
        }

        /// <summary>
        /// Null when Items is empty.
        /// </summary>
        public ITemplatesTabItemViewModel TopItem => Items.FirstOrDefault();

        /// <summary>
        /// Built as a new list on every read, from the current contents of Items.
        /// </summary>
        public List<ITemplatesTabItemViewModel> TopItems => Items.Skip(1).Take(TopItemsCount).ToList();

        public List<ITemplatesTabItemViewModel> AllCategoriesItems => Items.ToList();

        public ObservableCollection<NewMarketplaceTemplateViewModel> MarketplaceArrivals
        {
            get => _marketplaceArrivals;
            private set => SetProperty(ref _marketplaceArrivals, value);
        }

        public ObservableCollection<ITemplateCollectionViewModel> RecentlyAddedTemplates
        {
            get => _recentlyAddedTemplates;
            private set => SetProperty(ref _recentlyAddedTemplates, value);
        }

        public UserCollectionsContainerViewModel UserCollectionsContainer => _factory.GetUserCollections();

        public List<CreativityItemViewModel> CreativityItems => _factory.GetCreativityItems();

        /// <summary>
        /// Each command is created on first read and cached through ??=, so bindings get the same
        /// instance afterwards.
        /// </summary>
        public DelegateCommandBase GetMoreTemplatesCommand =>
            _getMoreTemplatesCommand ??= new DelegateCommand(GetMoreTemplatesExecute);
        
        public DelegateCommandBase ShowAllMarketplaceTemplates =>
            _showAllMarketplaceTemplates ??= new DelegateCommand(OnShowAllMarketplaceTemplates);

        public DelegateCommandBase ShowAllRecentTemplates =>
            _showAllRecentTemplates ??= new DelegateCommand(OnShowAllRecentTemplates);

        /// <summary>
        /// These notifier and asset-loader subscriptions are made once here, not in OnNavigateTo,
        /// so OnNavigateFrom in this class does not remove them.
        /// </summary>
        public TemplatesTabViewModel(
            IEventAggregator eventAggregator,
            List<ITemplatesTabItemViewModel> items,
            ISuggestedItemsProvider<INewTemplateCollectionModel> suggestedItemsProvider,
            ITemplateNotifier templateNotifier,
            IDispatcher dispatcher,
            ITemplatesViewModelsFactory factory,
            IMarketplaceLoader marketplaceLoader,
            IAssetsLoader assetsLoader,
            ILicenseChecker licenseChecker,
            EvderiaAPIHelper evderiaAPIHelper,
            ITemplatesTabNavigator tabNavigator,
            ITemplatesProvider templatesProvider,
            ITemplateCollectionTabFactory collectionTabFactory,
            IDialogCreator dialogCreator,
            ITemplateReporter templateReporter,
            IApplicationInfo applicationInfo)
            : base(TemplatesButtonType.Presets)
        {
            _eventAggregator = eventAggregator;
            _suggestedItemsProvider = suggestedItemsProvider;
            _templateNotifier = templateNotifier;
            _dispatcher = dispatcher;
            _collectionTabFactory = collectionTabFactory;
            _factory = factory;
            _tabNavigator = tabNavigator;
            Items = items;
            _marketplaceLoader = marketplaceLoader;
            _assetsLoader = assetsLoader;
            _licenseChecker = licenseChecker;
            _evderiaAPIHelper = evderiaAPIHelper;
            _templatesProvider = templatesProvider;
            _templateReporter = templateReporter;
            _dialogCreator = dialogCreator;
            // Read once at construction. FillSuggestedTemplates uses it to drop promo collections
            // from the suggestions.
            IsChineseVersion = applicationInfo.IsChineseVersion;

            // Starts empty so bindings have a collection before InitRecentlyAdded first runs.
            RecentlyAddedTemplates = new ObservableCollection<ITemplateCollectionViewModel>();

            _templateNotifier.PurchasedCategoryLoaded += OnPurchasedCategoryLoaded;
            _templateNotifier.XMembershipCategoryLoaded += OnXMembershipCategoryLoaded;

            _templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;
            _templateNotifier.TemplateCollectionsItemChanged += OnTemplateCollectionsItemChanged;
            _assetsLoader.AssetLoaded += OnAssetLoaded;
        }

        /// <summary>
        /// Suggestions, arrivals and recent lists are rebuilt before the handlers are attached.
        /// Every call must be paired with OnNavigateFrom, because a second call without it attaches
        /// each handler again and runs it twice per event.
        /// </summary>
        public override void OnNavigateTo()
        {
            base.OnNavigateTo();

            UpdateSuggestedItems();
            InitMarketplaceArrivals();
            InitRecentlyAdded();
            _suggestedItemsProvider.SuggestedItemsChanged += OnSuggestedItemsChanged;
            _templateNotifier.TemplateDeleted += OnTemplateDeleted;
            _templateNotifier.IsFavoriteChanged += IsFavoriteChanged;
            _templateNotifier.IsFavoriteCollectionChanged += OnIsFavoriteCollectionChanged;
            UpdateUserCollectionsVisibility();
        }

        /// <summary>
        /// Detaches exactly the four handlers OnNavigateTo attached, then lets the base class
        /// finish.
        /// </summary>
        public override void OnNavigateFrom()
        {
            _suggestedItemsProvider.SuggestedItemsChanged -= OnSuggestedItemsChanged;
            _templateNotifier.TemplateDeleted -= OnTemplateDeleted;
            _templateNotifier.IsFavoriteChanged -= IsFavoriteChanged;
            _templateNotifier.IsFavoriteCollectionChanged -= OnIsFavoriteCollectionChanged;
            base.OnNavigateFrom();
        }

        private void OnTemplateCollectionsItemChanged(INewTemplateCollectionModel templateCollectionModel)
        {
            UpdateUserCollectionsVisibility();
        }

        private void OnIsFavoriteCollectionChanged(INewTemplateCollectionModel templateCollectionModel)
        {
            UpdateUserCollectionsVisibility();
        }

        /// <summary>
        /// Only marketplace template assets trigger a refresh; other asset types are ignored.
        /// </summary>
        private async void OnAssetLoaded(AssetWebType asssetType, AssetWebPage webPage)
        {
            if (asssetType == AssetWebType.MarketplaceTemplates)
            {
                await UpdateMarketplaceArrivals();
            }
        }

        /// <summary>
        /// Refreshes the arrivals at most once: the loop stops at the first purchased collection
        /// whose name matches an arrival. For example, purchased [A, B] with an arrival named B
        /// causes one refresh. The recent list is rebuilt in every case.
        /// </summary>
        private async void OnPurchasedCategoryLoaded(IReadOnlyCollection<INewTemplateCollectionModel> collection)
        {
            foreach (var template in collection)
            {
                // Skipped if this fires before OnNavigateTo has set MarketplaceArrivals.
                if (MarketplaceArrivals?.Any(x => x.Name == template.Name) == true)
                {
                    await UpdateMarketplaceArrivals();
                    break;
                }
            }

            InitRecentlyAdded();
        }

        /// <summary>
        /// Fetches the arrivals JSON with the current user token and hands it to the marketplace
        /// loader. The view models are then rebuilt from the loader's MarketplaceArrivals, so this
        /// order is required.
        /// </summary>
        private async Task UpdateMarketplaceArrivals()
        {
            var marketplaceArrivals = await _evderiaAPIHelper.GetMarketplaceArrivalsJson(_licenseChecker.GetUserToken());
            _marketplaceLoader.LoadTemplates(marketplaceArrivals);
            InitMarketplaceArrivals();
        }

        private void IsFavoriteChanged(INewTemplateModel templateModel)
        {
            UpdateUserCollectionsVisibility();
        }

        /// <summary>
        /// A null MarketplaceArrivals on the loader yields an empty collection. A new collection is
        /// assigned so SetProperty raises the change for bindings.
        /// </summary>
        private void InitMarketplaceArrivals()
        {
            var mArrivals = new List<NewMarketplaceTemplateViewModel>();

            foreach (var mArrival in _marketplaceLoader.MarketplaceArrivals.OrEmptyIfNull())
            {
                var model = new NewMarketplaceTemplateViewModel(_eventAggregator,
                    mArrival.Title, mArrival.Author, mArrival.Link, mArrival.Image);

                mArrivals.Add(model);
            }

            MarketplaceArrivals = new ObservableCollection<NewMarketplaceTemplateViewModel>(mArrivals);
        }

        /// <summary>
        /// Merges membership and purchased collections, newest CreationDate first, shows the first
        /// two and enables See All only when more exist. With three collections, two are shown and
        /// IsSeeAllRecentVisible is true; with two, it is false. The ordered query is deferred, so
        /// both Take and Count enumerate it.
        /// </summary>
        private void InitRecentlyAdded()
        {
            var xmembership = _templatesProvider.GetXMembershipCollections();
            var purchased = _templatesProvider.GetPurchasedCollections();
            var recentlyAdded = xmembership.Concat(purchased).OrderByDescending(x => x.CreationDate);
            
            RecentlyAddedTemplates =
                new ObservableCollection<ITemplateCollectionViewModel>(
                    recentlyAdded.Take(2).Select(CreateChild));

            IsSeeAllRecentVisible = recentlyAdded.Count() > 2;
        }

        /// <summary>
        /// Wraps one collection model for the recent list, sharing this tab's dispatcher,
        /// navigator, tab factory, dialog creator and reporter.
        /// </summary>
        private TemplateCollectionViewModel CreateChild(INewTemplateCollectionModel templateCollectionModel)
        {
            return new TemplateCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator,
                _collectionTabFactory, _dialogCreator, _templateReporter);
        }

        /// <summary>
        /// Removing a collection can affect the recent list, the suggestions and the user
        /// collections, so all three are refreshed.
        /// </summary>
        private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
        {
            InitRecentlyAdded();
            UpdateSuggestedItems();
            UpdateUserCollectionsVisibility();
        }

        private void OnXMembershipCategoryLoaded(IReadOnlyCollection<INewTemplateCollectionModel> templateCollections)
        {
            InitRecentlyAdded();
            UpdateUserCollectionsVisibility();
        }

        private void OnTemplateDeleted(INewTemplateModel templateModel)
        {
            UpdateUserCollectionsVisibility();
        }

        private void UpdateUserCollectionsVisibility()
        {
            UserCollectionsContainer.UpdateUserCollectionsVisibility();
        }

        private ITemplateCollectionViewModel GetSuggestedTemplateCollectionViewModel(
            INewTemplateCollectionModel model)
        {
            return _factory.CreateSuggestedTemplateGroup(model);
        }

        /// <summary>
        /// Compares by reference: a new instance with the same contents still rebuilds, while the
        /// same instance is skipped. An empty collection clears ForYouItems to null and leaves it
        /// null, because FillSuggestedTemplates does nothing for it.
        /// </summary>
        private void OnSuggestedItemsChanged(IReadOnlyCollection<INewTemplateCollectionModel> collectionModels)
        {
            if (!ReferenceEquals(_suggestedModels, collectionModels))
            {
                CleanSuggestedTemplates();
                FillSuggestedTemplates(collectionModels);
                _suggestedModels = collectionModels;
            }
        }

        /// <summary>
        /// A true result from TryGetSuggestedItems, or a null SuggestedItems, sends the defaults
        /// through FillSuggestedTemplates directly. Any other result passes the provider's current
        /// items through OnSuggestedItemsChanged.
        /// </summary>
        private void UpdateSuggestedItems()
        {
            if (_suggestedItemsProvider.TryGetSuggestedItems() || _suggestedItemsProvider.SuggestedItems == null)
            {
                FillDefaultSuggestedItems();
            }
            else
            {
                OnSuggestedItemsChanged(_suggestedItemsProvider.SuggestedItems);
            }
        }

        /// <summary>
        /// When HasItems is false, nothing is queued and ForYouItems keeps its current value.
        /// Otherwise ForYouItems is assigned later on the dispatcher, after this method has
        /// returned.
        /// </summary>
        private void FillSuggestedTemplates(IReadOnlyCollection<INewTemplateCollectionModel> collectionModels)
        {
            if (collectionModels.HasItems())
            {
                _dispatcher.BeginInvoke(() =>
                {
                    IEnumerable<INewTemplateCollectionModel> items;
                    
                    if (!IsChineseVersion)
                    {
                        items = collectionModels;
                    }
                    else
                    {
                        // Keeps only collections whose IsPromoVersion equals false.
                        items = collectionModels.Where(x => x.IsPromoVersion == false);
                    }
                    
                    ForYouItems = items
                        .Select(GetSuggestedTemplateCollectionViewModel).ToList();
                });
            }
        }

        /// <summary>
        /// Each suggested view model is disposed, with null entries skipped, before the list
        /// reference is cleared.
        /// </summary>
        private void CleanSuggestedTemplates()
        {
            ForYouItems?.ForEachNullSafe(x => x?.Dispose());
            ForYouItems = null;
        }

        /// <summary>
        /// Applies the provider's defaults without touching _suggestedModels or disposing the
        /// current ForYouItems.
        /// </summary>
        private void FillDefaultSuggestedItems()
        {
            var defaultItems = _suggestedItemsProvider.GetDefaultItems();
            FillSuggestedTemplates(defaultItems);
        }

        /// <summary>
        /// Opens the marketplace shop through the aggregator with a null payload and records the
        /// button press. ShowAllMarketplaceTemplates opens the shop the same way but sends no
        /// analytics.
        /// </summary>
        private void GetMoreTemplatesExecute()
        {
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(null);
            Analytics.Send(AnalyticsEventsEnum.FreemiumMarketplaceTemplateShowMoreTemplatesButton);
        }

        private void OnShowAllRecentTemplates()
        {
            // First throws InvalidOperationException if UserCollections holds no
            // RecentCollectionViewModel, so the container must always include one for this command
            // to work.
            _tabNavigator.Navigate(UserCollectionsContainer.UserCollections.First(x => x is RecentCollectionViewModel));
        }

        private void OnShowAllMarketplaceTemplates()
        {
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(null);
        }
    }
}
