/*
 * Builds and maintains the library tree of the right panel. FillRootItemsCollection creates the
 * favorites, folders, collections and web-pages roots in that order, then gives the cloud mobile
 * node's model to the matching child under favorites. The constructor wires license, smart-search
 * and catalog events. Node-manager events belong to whichever catalog is current, so they are
 * detached when a catalog change starts and re-attached when it ends. Image additions, removals
 * and changes, node initialization and user changes all end in a change notification for
 * IsNotificationVisible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.SDLibrary.Enums;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Enums;
using Common.Web.Models;
using Common.Web.Models.Api.TwinFormats;
using Luminar;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Models.Settings;
using Luminar.DAM.Core.Models.SmartSearch;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Utils;
using Luminar.DAM.Library;
using Luminar.DAM.Library.Enums;
using Luminar.DAM.Library.ViewModels;
using Luminar.DAM.Library.ViewModels.Root;
using Luminar.DAM.Library.ViewModels.Shortcuts;
using Luminar.DAM.Library.ViewModels.SmartSearch;
using Luminar.DAM.Library.ViewModels.Versions;
using Luminar5.UI.ViewModels.LeftPanel.Import;
using Luminar5.UI.Views.LeftPanel;
using Prism.Commands;
using Prism.Events;
using Unity;
using Sydalin.DAM.Library.ViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
	/// <summary>
	/// Describes the library item of the right-side panel.
	/// </summary>
	public class LibraryViewModel : LibraryViewModelBase
	{
		#region Fields

		private DelegateCommand? _addReferencedFolderCommand;

		private readonly IExtensionsManager _extensionsManager;
		private readonly DAMCommandMediatorContainer _mediatorContainer;
		private readonly CatalogNodesIconsColorManager _catalogNodesIconsColorManager;
		private readonly MainContainer _mainContainer;
		private Luminar.DAM.Core.Mediators.ImageModelEventsGroup? _imageModelEvents;
		private ImportViewModel _importViewModel;
		private SmartSearchViewModel? _smartSearchViewModel;

		private RootWebPagesNodeViewModel? _rootWebPagesNodeViewModel;
		private RootFavoritesNodeViewModel? _favoritesNodeCollection;

		#endregion

		#region Properties

		/// <summary>
		/// Returns the constant false. RaiseIsNotificationVisibleChanged only makes bindings read
		/// the value again.
		/// </summary>
		public bool IsNotificationVisible => false;

		/// <summary>
		/// Describes object of smart search nodes container;
		/// </summary>
		public SmartSearchViewModel? SmartSearchViewModel
		{
			get => _smartSearchViewModel;
			set => SetProperty(ref _smartSearchViewModel, value);
		}

		public ImportViewModel? ImportViewModel
		{
			get => _importViewModel;
			set => SetProperty(ref _importViewModel, value);
		}

		#endregion

		#region Constructor

		public LibraryViewModel(
			MainContainer mainContainer, IDispatcher dispatcher, IEventAggregator eventAggregator,
			IFilterIconsColorProvider colorProvider, IImageComposerStorage imageComposerStorage,
			IDialogCreator dialogCreator,
			IExtensionsManager extensionsManager,
			ILicenseChecker licenseChecker, IPluginHelper pluginHelper, IDAMSettings settings,
			IApplicationInfo applicationInfo, IWebPagesManager webPagesManager, IOnlineUrls onlineUrls,
			IPathsProvider pathsProvider)
			: base(mainContainer, dispatcher, eventAggregator, imageComposerStorage,
				  dialogCreator, settings, licenseChecker,
				  applicationInfo, webPagesManager, onlineUrls, pathsProvider, extensionsManager)
		{
			ImportViewModel = new ImportViewModel();

			_mainContainer = mainContainer;
			_extensionsManager = extensionsManager;
			// Taken from the singleton mediator registry. Its NodeCommands back the
			// add-referenced-folder command.
			_mediatorContainer = CommandMediatorContainer.Instance.GetMediator<DAMCommandMediatorContainer>();
			_catalogNodesIconsColorManager = new CatalogNodesIconsColorManager(colorProvider, dispatcher);

			SmartSearchViewModel = new SmartSearchViewModel(mainContainer, _mediatorContainer, licenseChecker, pluginHelper);
			// OnNotificationSeen removes this handler itself, so it runs at most once for each
			// view model.
			SmartSearchViewModel.NotificationSeen += OnNotificationSeen;

			licenseChecker.UserChanged += OnUserChanged;
			licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;

			eventAggregator.GetEvent<SmartSearchOptionChangedEvent>().Subscribe(OnSmartSearcEnabledChanged);

			_mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
			_mainContainer.CatalogChanged += OnCatalogChanged;
			_mainContainer.CloudCatalogChanged += OnCloudCatalogChanged;
			// Attaches to the node manager of the catalog that is already open at construction.
			// Catalogs opened later are handled by OnCatalogChanged.
			SubscribeContainerEvents();
		}

		#endregion

		/// <summary>
		/// Both execute and can-execute forward to the mediator's AddRefFolder command, so this
		/// command's availability follows the mediator.
		/// </summary>
		public DelegateCommand AddReferencedFolderCommand => _addReferencedFolderCommand ??=
			new DelegateCommand(AddReferencedFolderCommandExecute, AddReferencedFolderCommandCanExecute);

		protected override void FillRootItemsCollection()
		{
			// The image-model events are resolved and subscribed only on the first fill, so
			// rebuilding the tree never adds duplicate handlers.
			if (_imageModelEvents == null)
			{
				_imageModelEvents = IOContainer.Instance.Resolve<IEventMediatorContainer>().GetEvents<ImageModelEventsGroup>();
				_imageModelEvents.NewImagesAdded.Subscribe(OnNewImagesAdded);
				_imageModelEvents.ImagesChanged.Subscribe(OnImagesChanged);
			}

			RootItemsCollection.Clear();

			// The selection is cleared because the node view models it could point to were removed
			// with the old roots.
			SelectedNodeViewModel = null;

			// Kept in a field because the cloud mobile-node update searches this root's children.
			_favoritesNodeCollection = CreateFavoritesRootNode();
			RootItemsCollection.Add(_favoritesNodeCollection);
			_refRootFolderViewModel = CreateRootFolderViewModel(_model.RootFolder); ;
			RootItemsCollection.Add(_refRootFolderViewModel);

			_rootCollectionNodeViewModel =
				CreateRootCollectionViewModel(_model.RootCollection);
			RootItemsCollection.Add(_rootCollectionNodeViewModel);

			_rootWebPagesNodeViewModel = CreateRootWebPagesViewModel(_model.RootWebPage);
			RootItemsCollection.Add(_rootWebPagesNodeViewModel);

			// Runs last so that the favorites root it needs already exists.
			SetCloudLuminarMobileNode();
		}

		#region private methods

		private void AddReferencedFolderCommandExecute()
		{
			_mediatorContainer.NodeCommands.AddRefFolder.Execute(null);

			Analytics.Send(AnalyticsEventsEnum.smCustomUserAction, null);
		}

		private bool AddReferencedFolderCommandCanExecute()
		{
			return _mediatorContainer.NodeCommands.AddRefFolder.CanExecute();
		}

		private void OnCloudCatalogChanged()
		{
			SetCloudLuminarMobileNode();
		}

		private void SetCloudLuminarMobileNode()
		{
			// Both the cloud's mobile node model and the favorites root must exist, otherwise
			// nothing changes. For example, nothing changes during a catalog switch after the
			// favorites field has been nulled.
			var node = _mainContainer.Cloud?.Storage.LuminarMobileNodeModel;

			if (node != null && _favoritesNodeCollection != null)
			{
				var mobileNodeModel = _favoritesNodeCollection.Children.FirstOrDefault(n => n is LuminarMobileViewModel);
				// Only the first child of the mobile node type is updated, and nothing happens if
				// no such child exists.
				mobileNodeModel?.ReplaceModel(node);

				RefreshNode();
			}
		}

		private void RefreshNode()
		{
			// The current node is reset only when the user is on the mobile node or the last node
			// was a cloud node, so other views are not navigated away from.
			if (_mainContainer.IsCurrentNodeLuminarMobile || Luminar.DAM.Core.Settings.SettingsProvider.DAMSettings.IsLastNodeCloud)
			{
				var node = _mainContainer.Cloud?.NodeManager?.CurrentNode;
				_mainContainer.Current?.NodeNavigator.SetCurrentNode(node, false);
			}
		}

		private void OnAllNodesInitialized()
		{
			// The colour manager receives a read-only wrapper over the roots, so it can read them
			// but cannot add or remove them.
			var collection = new ReadOnlyObservableCollection<NodeViewModel>(RootItemsCollection);
			_catalogNodesIconsColorManager.ReinitColors(collection);
            
			CheckIsOnlySampleImagesInCatalog();
			RaiseIsNotificationVisibleChanged();
		}

		private void UpdateLuminarMobileVisibility()
		{
			if (_mainContainer.Cloud?.Storage.LuminarMobileNodeModel != null && _favoritesNodeCollection != null)
			{
				var backupNodeViewModel = _favoritesNodeCollection.Children.FirstOrDefault(n => n is LuminarMobileViewModel);
				backupNodeViewModel?.UpdateVisibility();
			}
		}

		private void OnUserChanged(string userName)
		{
			RaisePropertyChanged("IsReferralBannerVisible");
			RaisePropertyChanged("ReferralBannerText");
            RaiseIsNotificationVisibleChanged();
			UpdateLuminarMobileVisibility();
		}

		private void OnIsLiteVersionChanged(bool isLiteVersion)
		{
			UpdateLuminarMobileVisibility();
		}

		private void OnSmartSearcEnabledChanged(bool isEnabled)
		{
			RaiseIsNotificationVisibleChanged();
		}

		private void OnImagesRemoved(IReadOnlyCollection<IDAMImageModel> images)
		{
			CheckIsOnlySampleImagesInCatalog();
			RaiseIsNotificationVisibleChanged();
		}

		private void OnNewImagesAdded(IReadOnlyCollection<IDAMImageModel> images)
		{
			CheckIsOnlySampleImagesInCatalog();

			RaiseIsNotificationVisibleChanged();
		}

		private void OnImagesChanged(IReadOnlyCollection<IDAMImageModel> imageModels)
		{
			TryShowSmartSearchNotification();
		}

		private void TryShowSmartSearchNotification()
		{
			// Once the notification has been seen, image changes no longer trigger the
			// sample-image check.
			if (!SmartSearchViewModel.IsNotificationSeen)
			{
				CheckIsOnlySampleImagesInCatalog();
				RaiseIsNotificationVisibleChanged();
			}
		}

		private void OnNotificationSeen()
		{
			SmartSearchViewModel.NotificationSeen -= OnNotificationSeen;
			RaiseIsNotificationVisibleChanged();
		}

		#endregion

		private void RaiseIsNotificationVisibleChanged()
		{
			RaisePropertyChanged(nameof(IsNotificationVisible));
		}

		private void OnCatalogChangingStarted()
		{
			// Nulling the favorites root turns the mobile-node update into a no-op until the tree
			// is rebuilt.
			_favoritesNodeCollection = null;
			// Detaches from whichever node manager Current refers to when the change begins.
			UnsubscribeContainerEvents();
		}

		private void OnCatalogChanged()
		{
			// Removing first keeps a single subscription when Current is the same container as
			// before. Removing a handler that is not attached has no effect on a C# event.
			UnsubscribeContainerEvents();
			SubscribeContainerEvents();
			SetCloudLuminarMobileNode();
		}
		
		private void UnsubscribeContainerEvents()
		{
			// With no current catalog there is no node manager to attach to, so both of these
			// methods do nothing.
			if (_mainContainer.Current != null)
			{
				_mainContainer.Current.NodeManager.AllNodesInitialized -= OnAllNodesInitialized;
				_mainContainer.Current.NodeManager.ImagesRemoved -= OnImagesRemoved;
			}
		}

		private void SubscribeContainerEvents()
		{
			if (_mainContainer.Current != null)
			{
				_mainContainer.Current.NodeManager.AllNodesInitialized += OnAllNodesInitialized;
				_mainContainer.Current.NodeManager.ImagesRemoved += OnImagesRemoved;
			}
		}
	}
}
