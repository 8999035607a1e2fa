/*
 * Turns template data models (categories, collections and single templates) into the view models
 * of the templates panel, and assembles the panel's main tab and its promotional tiles. Categories
 * become tab items or category lists, and all their child collections go through
 * CreateTemplateGroup. Suggested collections take a separate path that marks promo templates
 * before wrapping them. The user-collections container is created on the first request and reused
 * afterwards; both it and the main tab receive this factory itself, so they call back into it for
 * further view models. Creativity tiles depend on the current license and on images read from this
 * assembly.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageObjects;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Extensions;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using System.IO.Abstractions;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Settings;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    /// <summary>
    /// One class serves both factory interfaces, so callers typed against either one share the same
    /// cached user-collections container.
    /// </summary>
    public class TemplatesViewModelsFactory : ITemplatesViewModelsFactory, ITemplatesCategoryViewModelsFactory
    {
        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesManager _templatesManager;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplateNotifier _templateNotifier;
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplateCollectionTabFactory _collectionTabFactory;
        /// <summary>
        /// Not readonly because GetUserCollections fills it on first use; until then it is null.
        /// </summary>
        private UserCollectionsContainerViewModel _userCollectionsViewModel;
        private readonly IImageFactory _imageFactory;
        private readonly IOnlineUrls _onlineUrls;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IFileSystem _fileSystemApi;
        private readonly IPathsProvider _pathsProvider;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IRenderManager _renderManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IMarketplaceLoader _marketplaceLoader;
        private readonly IAssetsLoader _assetsLoader;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly IDialogCreator _dialogCreator;
        private readonly ICommonSettings _settings;
        private readonly IApplicationInfo _applicationInfo;

        public TemplatesViewModelsFactory(IDispatcher dispatcher, ITemplatesManager templatesManager, ITemplatesProvider templatesProvider,
            ITemplateNotifier templateNotifier, ITemplateReporter templateReporter, IUserCollectionTemplateFactory userCollectionTemplateFactory,
            IPurchasedTemplatesLoader purchasedTemplatesLoader, ITemplatesTabNavigator tabNavigator,
            ITemplateCollectionTabFactory collectionTabFactory, IImageFactory imageFactory, IOnlineUrls onlineUrls,
            IEventAggregator eventAggregator, IImageComposerStorage composerStorage, IFileSystem fileSystemApi,
            IPathsProvider pathsProvider, ITemplateImageCreator templateImageCreator, IRenderManager renderManager,
            ILicenseChecker licenseChecker, IFreemiumFeatureHelper freemiumFeatureHelper, IMarketplaceLoader marketplaceLoader, IAssetsLoader assetsLoader,
            EvderiaAPIHelper evderiaAPIHelper, IDialogCreator dialogCreator, ICommonSettings settings,
            IApplicationInfo applicationInfo)
        {
            _dispatcher = dispatcher;
            _templatesManager = templatesManager;
            _templatesProvider = templatesProvider;
            _templateReporter = templateReporter;
            _purchasedTemplatesLoader = purchasedTemplatesLoader;
            _tabNavigator = tabNavigator;
            _collectionTabFactory = collectionTabFactory;
            _imageFactory = imageFactory;
            _templateNotifier = templateNotifier;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;
            _onlineUrls = onlineUrls;
            _eventAggregator = eventAggregator;
            _composerStorage = composerStorage;
            _fileSystemApi = fileSystemApi;
            _pathsProvider = pathsProvider;
            _templateImageCreator = templateImageCreator;
            _renderManager = renderManager;
            _licenseChecker = licenseChecker;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _marketplaceLoader = marketplaceLoader;
            _assetsLoader = assetsLoader;
            _evderiaAPIHelper = evderiaAPIHelper;
            _dialogCreator = dialogCreator;
            _settings = settings;
            _applicationInfo = applicationInfo;
        }

        /// <summary>
        /// Builds a category list page. The category's name, description and lazy image go into a
        /// new list model, and each child collection becomes a collection view model. ToList runs
        /// the Select immediately, so every collection view model exists before the list view model
        /// is constructed.
        /// </summary>
        public ITemplatesTabViewModel GetTemplateCategoryList(INewTemplateCategoryModel templateCategory)
        {
            TemplateCategoryListModel model = new TemplateCategoryListModel(templateCategory.Name, templateCategory.Description, templateCategory.LazyImage);
            List<ITemplateCollectionViewModel> groupItems = templateCategory.Children
                .Select(CreateTemplateGroup)
                .ToList();

            return new TemplateCategoryListViewModel(model, groupItems, _dispatcher);
        }

        /// <summary>
        /// Creates the container on the first call and returns that same instance on every later
        /// call. The container is given this factory so that it can request more view models from
        /// it.
        /// </summary>
        public UserCollectionsContainerViewModel GetUserCollections()
        {
            return _userCollectionsViewModel
                   ?? (_userCollectionsViewModel = new UserCollectionsContainerViewModel(
                       _templatesProvider, _templateNotifier, _templateReporter, _dispatcher, _eventAggregator,
                       _userCollectionTemplateFactory, _purchasedTemplatesLoader, _tabNavigator, _imageFactory,
                       _collectionTabFactory, _onlineUrls, _composerStorage, _fileSystemApi, _pathsProvider,
                       _templateImageCreator, _renderManager, this, _dialogCreator,_settings, _applicationInfo));
        }

        /// <summary>
        /// Goes through GetUserCollections, so the first call here also creates the container.
        /// </summary>
        public BaseUserTemplatesTab GetUserCollection()
            => GetUserCollections().GetUserCollection();

        /// <summary>
        /// Unlike GetTemplateCategoryList, the Select is not materialised here. The collection view
        /// models are created when the tab item enumerates the sequence, and they are created again
        /// each time the sequence is enumerated.
        /// </summary>
        public ITemplatesTabItemViewModel CreateTemplatesTabItem(INewTemplateCategoryModel templateCategory)
        {
            IEnumerable<ITemplateCollectionViewModel> collections = templateCategory.Children.Select(CreateTemplateGroup);
            return new TemplatesTabItemViewModel(templateCategory, collections, _tabNavigator, this);
        }

        /// <summary>
        /// Builds the panel's main tab from tab items that already exist, and passes this factory
        /// in so that the tab can create further view models through it.
        /// </summary>
        public TemplatesTabViewModel CreateTemplatesTab(List<ITemplatesTabItemViewModel> items)
        {
            return new TemplatesTabViewModel(_eventAggregator, items, _templatesManager, _templateNotifier, _dispatcher,
                this, _marketplaceLoader, _assetsLoader, _licenseChecker, _evderiaAPIHelper, _tabNavigator, _templatesProvider, 
                _collectionTabFactory, _dialogCreator, _templateReporter, _applicationInfo);
        }

        /// <summary>
        /// Every child collection of a category, whether it comes through GetTemplateCategoryList
        /// or CreateTemplatesTabItem, is wrapped as a plain collection view model here.
        /// </summary>
        public ITemplateCollectionViewModel CreateTemplateGroup(INewTemplateCollectionModel templateCollectionModel)
        {
            return new TemplateCollectionViewModel(
                templateCollectionModel, _dispatcher, _tabNavigator, _collectionTabFactory, _dialogCreator,_templateReporter);
        }

        /// <summary>
        /// Returns null when given null, so callers have to check the result.
        /// </summary>
        public ITemplateCollectionViewModel CreateSuggestedTemplateGroup(INewTemplateCollectionModel templateCollectionModel)
        {
            if (templateCollectionModel == null)
            {
                return null;
            }

            ITemplateCollectionViewModel collection;
            // For promo collections, each child template gets IsPromo set and the collection's
            // Guid before wrapping. TemplatesNavigator does not navigate to templates that have
            // IsPromo set.
            if (templateCollectionModel.IsPromoVersion)
            {
                foreach (INewTemplateModel template in templateCollectionModel.Children)
                {
                    template.IsPromo = true;
                    template.TemplateCollectionGuid = templateCollectionModel.Guid;
                }

                collection = new SuggestedPromoCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator,
                    _collectionTabFactory, _dialogCreator, _templateReporter);
            }
            else
            {
                collection = new SuggestedTemplateCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator,
                    _collectionTabFactory, _dialogCreator, _templateReporter);
            }

            return collection;
        }

        /// <summary>
        /// The membership tile is added only when the license is not a membership, and the referral
        /// tile is always added. Non-members therefore get two tiles with membership first, and
        /// members get one.
        /// </summary>
        public List<CreativityItemViewModel> GetCreativityItems()
        {
            List<CreativityItemViewModel> items = new();

            if (!_licenseChecker.IsMembership)
            {
                CreativityItemViewModel membershipItem = new CreativityItemViewModel(
                    "Luminar X Membership",
                    "Monthly guidance & inspiration",
                    "Discover More",
                    Common.Infrastructure.Enums.WebScreenType.Ultimate,
                    LoadResourceImage("membership@2x.png"),
                    _dispatcher, _eventAggregator);

                items.Add(membershipItem);
            }

            CreativityItemViewModel item = new CreativityItemViewModel("Luminar Referral Program", "Share and earn",
                "Start to Earn", Common.Infrastructure.Enums.WebScreenType.Referral, LoadResourceImage("referral@2x.png"),
                _dispatcher, _eventAggregator);
            items.Add(item);

            return items;
        }

        /// <summary>
        /// Gets the file's bytes through ReadFileBytesFromAssembly on the assembly that contains
        /// this class, then wraps them in a lazy image through the image factory.
        /// </summary>
        private LazyImageControl LoadResourceImage(string fileName)
        {
            var imageBytes = System.Reflection.Assembly.GetExecutingAssembly().ReadFileBytesFromAssembly(fileName);
            return _imageFactory.CreateLazyImage(imageBytes);
        }
    }
}
