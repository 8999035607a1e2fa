/*
 * Builds and owns the six collection tabs of the user templates panel, along with a command that
 * reloads purchased templates from disk. The tab list is created lazily on the first read of
 * UserCollections. Each tab receives a UserTemplateCollectionModel of its own collection type,
 * with a translated title and description, plus the injected services it needs. Callers refresh
 * every tab's visibility through UpdateUserCollectionsVisibility and reach the user-created
 * presets tab through GetUserCollection. The injected services are only held here and passed on to
 * the tabs and the command.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Web.Helpers;
using Luminar5.Core.Special;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.MVVM;
using Common.MVVM.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
	public class UserCollectionsContainerViewModel : ObservableItem
	{
		private readonly ITemplatesProvider _templatesProvider;
		private readonly ITemplateNotifier _templateNotifier;
		private readonly ITemplateReporter _templateReporter;

		private readonly ITemplatesViewModelsFactory _templatesViewModelFactory;
		private readonly IDispatcher _dispatcher;
		private readonly IEventAggregator _eventAggregator;
		private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;

		/// <summary>
		/// Null until UserCollections is first read, then holds the same list for the lifetime of
		/// this object.
		/// </summary>
		private List<BaseUserTemplatesTab> _userCollections;
		/// <summary>
		/// Created on the first read of LoadTemplatesFromDiskCommand and reused after that.
		/// </summary>
		private AsyncCommand _loadTemplatesFromDiskCommand;
		private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
		private readonly ITemplatesTabNavigator _tabNavigator;
		private readonly IImageFactory _imageFactory;
		private readonly ITemplateCollectionTabFactory _collectionTabFactory;
		private readonly IOnlineUrls _onlineUrls;
		private readonly IImageComposerStorage _composerStorage;
		private readonly IFileSystem _fileSystemApi;
		private readonly IPathsProvider _pathsProvider;
		private readonly ITemplateImageCreator _templateImageCreator;
		private readonly IRenderManager _renderManager;
		private readonly IDialogCreator _dialogCreator;
		private readonly ICommonSettings _settings;
		private readonly IApplicationInfo _applicationInfo;

		/// <summary>
		/// Reading this property builds the tab list on first access, so any caller, including the
		/// two public methods below, can trigger creation of all six tabs.
		/// </summary>
		public List<BaseUserTemplatesTab> UserCollections => _userCollections ?? (_userCollections = CreateUserCollections());
		/// <summary>
		/// The command runs OnLoadTemplatesFromDiskAsync and is given the log error handler from
		/// ErrorHandlersFactory.
		/// </summary>
		public DelegateCommandBase LoadTemplatesFromDiskCommand => _loadTemplatesFromDiskCommand ?? (_loadTemplatesFromDiskCommand =
			new AsyncCommand(OnLoadTemplatesFromDiskAsync, ErrorHandlersFactory.GetLogErrorHandler()));

		public UserCollectionsContainerViewModel(ITemplatesProvider templatesProvider, ITemplateNotifier templateNotifier, ITemplateReporter templateReporter,
			IDispatcher dispatcher, IEventAggregator eventAggregator, IUserCollectionTemplateFactory userCollectionTemplateFactory,
			IPurchasedTemplatesLoader purchasedTemplatesLoader, ITemplatesTabNavigator tabNavigator, IImageFactory imageFactory,
			ITemplateCollectionTabFactory collectionTabFactory, IOnlineUrls onlineUrls, IImageComposerStorage composerStorage,
			IFileSystem fileSystemApi, IPathsProvider pathsProvider, ITemplateImageCreator templateImageCreator, IRenderManager renderManager,
			ITemplatesViewModelsFactory templatesViewModelFactory, IDialogCreator dialogCreator, ICommonSettings settings, IApplicationInfo applicationInfo)
		{
			_templatesProvider = templatesProvider;
			_templateNotifier = templateNotifier;
			_templateReporter = templateReporter;
			_templatesViewModelFactory = templatesViewModelFactory;
			_dispatcher = dispatcher;
			_eventAggregator = eventAggregator;
			_userCollectionTemplateFactory = userCollectionTemplateFactory;
			_purchasedTemplatesLoader = purchasedTemplatesLoader;
			_tabNavigator = tabNavigator;
			_imageFactory = imageFactory;
			_collectionTabFactory = collectionTabFactory;
			_onlineUrls = onlineUrls;
			_composerStorage = composerStorage;
			_fileSystemApi = fileSystemApi;
			_pathsProvider = pathsProvider;
			_templateImageCreator = templateImageCreator;
			_renderManager = renderManager;
			_dialogCreator = dialogCreator;
			_settings = settings;
			_applicationInfo = applicationInfo;
		}

		public void UpdateUserCollectionsVisibility()
		{
			// This goes through UserCollections, so calling it first builds all six tabs and then
			// updates each one's visibility.
			foreach (var collection in UserCollections.OrEmptyIfNull())
				collection.UpdateVisibility();
		}

		public BaseUserTemplatesTab GetUserCollection()
		{
			// The list from CreateUserCollections holds exactly one UserCollectionViewModel, at
			// index 2, so this returns that tab.
			return UserCollections.OfType<UserCollectionViewModel>().First();
		}

		private List<BaseUserTemplatesTab> CreateUserCollections()
		{
			// One model is created for each UserTemplateCollectionType used below; the
			// FavoriteTemplateCollectionsViewModel built here is handed only to the favorite tab.
			var favoriteModel = CreateFavoriteModel();
			var favoriteCollectionsViewModel = new FavoriteTemplateCollectionsViewModel(_templatesProvider, _templatesViewModelFactory, _templateNotifier);
			var userModel = CreateUserModel();
			var purchasedModel = CreatePurchasedModel();
			var legacyModel = CreateLegacyModel();
			var xMembershipModel = CreateXMembershipModel();
			var recentModel = CreateRecentModel();
			// The list order is XMembership, Favorite, User, Purchased, Legacy, Recent. Each tab
			// takes a different subset of the injected services, and only the purchased tab gets
			// the event aggregator, the purchased loader and the application info.
			return new List<BaseUserTemplatesTab>
			{
				new XMembershipCollectionViewModel(xMembershipModel, _templatesProvider, _templateNotifier, _dispatcher,
					_userCollectionTemplateFactory, _tabNavigator, _collectionTabFactory, _onlineUrls, _templateReporter, _dialogCreator, _settings),
				new FavoriteCollectionViewModel(favoriteModel, favoriteCollectionsViewModel, _templatesProvider, _templateNotifier,
					_dispatcher, _userCollectionTemplateFactory, _tabNavigator, _templateImageCreator, _renderManager, _settings),
				new UserCollectionViewModel(userModel, _templatesProvider, _templateNotifier,
					_dispatcher, _userCollectionTemplateFactory, _tabNavigator, _composerStorage, _fileSystemApi,
					_pathsProvider, _templateImageCreator, _renderManager, _settings),
				new PurchasedCollectionViewModel(purchasedModel, _eventAggregator, _templatesProvider, _templateNotifier, _dispatcher,
					_userCollectionTemplateFactory, _purchasedTemplatesLoader, _tabNavigator, _collectionTabFactory, _templateReporter,
					_dialogCreator, _settings, _applicationInfo),
				new LegacyCollectionViewModel(legacyModel, _templatesProvider, _templateNotifier, _dispatcher, _userCollectionTemplateFactory,
					_tabNavigator, _templateImageCreator, _renderManager, _settings),
				new RecentCollectionViewModel(recentModel, _templateNotifier, _dispatcher,
					_templatesProvider, _tabNavigator, _collectionTabFactory, _dialogCreator, _templateReporter, _settings)
			};
		}

		private UserTemplateCollectionModel CreateLegacyModel()
		{
			// The English text serves as the translation key, and the translated result becomes
			// the tab's description; every Create method except CreateRecentModel follows this
			// pattern.
			var desc = TranslatorExtension.Translate(
				"Here you’ll find Looks imported from previous versions of Luminar that you can use as Presets in LuminarAI.");
			var title = TranslatorExtension.Translate("Looks from previous versions of Luminar");
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.Legacy, desc, title);
		}

		private UserTemplateCollectionModel CreatePurchasedModel()
		{
			var desc = TranslatorExtension.Translate(
				"Here you’ll find all Presets you’ve purchased and installed. Get even more Presets on the Luminar Marketplace.");
			var title = TranslatorExtension.Translate("Presets you’ve bought");
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.Purchased, desc, title);
		}

		private UserTemplateCollectionModel CreateUserModel()
		{
			var desc = TranslatorExtension.Translate("After you’re done editing a photo, you can save your adjustments as your own Preset.");
			var title = TranslatorExtension.Translate("Presets you’ve created");
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.User, desc, title);
		}

		private UserTemplateCollectionModel CreateFavoriteModel()
		{
			var desc = TranslatorExtension.Translate(
				"All the Presets you love gathered in one place. Click the Heart icon next to a Preset or a Collection to mark it as Favorite.");
			var title = TranslatorExtension.Translate("Your most loved Presets");
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.Favorite, desc, title);
		}

		private UserTemplateCollectionModel CreateXMembershipModel()
		{
			var desc = TranslatorExtension.Translate(
				"Here you'll find the creative assets delivered monthly as part of your X Membership subscription.");
			var title = TranslatorExtension.Translate("Presets you've purchased");
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.XMembership, desc, title);
		}

		private UserTemplateCollectionModel CreateRecentModel()
		{
			// Unlike the other five models, this one is built without translated text.
			return new UserTemplateCollectionModel(_imageFactory, UserTemplateCollectionType.Recent, string.Empty, string.Empty);
		}

		private Task OnLoadTemplatesFromDiskAsync()
		{
			// An analytics event is sent before the load starts; the loader's own task is
			// returned, so the command waits on the purchased-collection load itself.
			Analytics.Send(AnalyticsEventsEnum.Tutorial_MyCollection_RestorePresetsFromInstallationDirectory);
			return _purchasedTemplatesLoader.LoadPurchasedTemplateCollectionAsync();
		}
	}
}
