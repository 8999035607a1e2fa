/*
 * Decides whether the mobile-photo placeholder and the import-to-edit button are shown, and which
 * message accompanies the button, by tracking the current catalog node. Subscriptions are layered:
 * container events re-attach the navigator handler when the catalog changes, the navigator reports
 * the current node, and per-node handlers listen either for image-count changes or, for a mobile
 * node, for selected-image changes through the event aggregator. Whenever the node, the module,
 * the cloud catalog or an image count changes, both visibility flags are recomputed, the
 * placeholder first because the button's rule reads it.
 */
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Microsoft.Xaml.Behaviors;
using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.LuminarMobile
{
    public class LuminarMobileSettingsViewModel : ObservableItem
    {
        #region Constants

        /// <summary>
        /// Stored untranslated; UpdateIsSupportedStateVersion picks one and runs it through
        /// Translate each time it is called.
        /// </summary>
        private const string UpdateInfoMessage = "Update Luminar Neo to edit this photo";
        private const string ImportInfoMessage = "Photos can be edited after importing to Catalog";
        #endregion

        #region Fields

        private readonly MainContainer _mainContainer;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Last node reported by the navigator; per-node subscriptions are always tied to this
        /// value, so they are removed before it is replaced.
        /// </summary>
        private CatalogNodeModel _currentNode;
        private bool _isLuminarMobilePlaceHolderVisible;
        private bool _isImportToEditButtonVisible;
        private bool _isStateVersionSupported;
        private string _buttonInfoMessage;
        /// <summary>
        /// Non-null only while the mobile-node subscriptions are active; UnsubscribeNodeEvents uses
        /// it to choose which handlers to remove.
        /// </summary>
        private SubscriptionToken _imageChangedSubscribeToken;

        private DelegateCommand _importFromCloudCommand;
        private DelegateCommand _updateAppCommand;
        private DelegateCommand _mergeAccountCommand;
        #endregion

        #region Properties

        public bool IsLuminarMobilePlaceHolderVisible
        {
            get { return _isLuminarMobilePlaceHolderVisible; }
            set { SetProperty(ref _isLuminarMobilePlaceHolderVisible, value); }
        }

        public bool IsImportToEditButtonVisible
        {
            get { return _isImportToEditButtonVisible; }
            set { SetProperty(ref _isImportToEditButtonVisible, value); }
        }

        public bool IsStateVersionSupported
        {
            get { return _isStateVersionSupported; }
            set { SetProperty(ref _isStateVersionSupported, value); }
        }

        public string ButtonInfoMessage
        {
            get { return _buttonInfoMessage; }
            set { SetProperty(ref _buttonInfoMessage, value); }
        }
        #endregion

        #region Commands

        public DelegateCommand ImportFromCloudCommand
        {
            get { return _importFromCloudCommand ?? (_importFromCloudCommand = new DelegateCommand(ImportFromCloudCommandExecute)); }
        }

        public DelegateCommand UpdateAppCommand
        {
            get { return _updateAppCommand ?? (_updateAppCommand = new DelegateCommand(UpdateAppCommandExecute)); }
        }

        public DelegateCommand MergeAccountCommand
        {
            get { return _mergeAccountCommand ?? (_mergeAccountCommand = new DelegateCommand(MergeAccountExecute)); }
        }
        #endregion

        #region Constructors

        public LuminarMobileSettingsViewModel(MainContainer mainContainer, IEventAggregator eventAggregator)
        {
            // Both dependencies are checked before Init, which uses them straight away.
            _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            Init();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Attaches to the navigator of the catalog that is current at construction, if any. Module
        /// navigation is received on the UI thread, where the bound flags are set.
        /// </summary>
        private void Init()
        {
            _mainContainer.CatalogChanged += OnCatalogChanged;
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            _mainContainer.CloudCatalogChanged += OnCloudCatalogChanged;

            SubscribeContainerEvents();

            _eventAggregator.GetEvent<NavigationToModuleEvent>()
                .Subscribe(OnModuleChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// Detaches the navigator handler while the old catalog is still Current; _currentNode and
        /// its node handlers stay until the new navigator reports a node.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        private void OnCatalogChanged()
        {
            // Re-attaches to the navigator of the newly current catalog.
            SubscribeContainerEvents();
        }

        private void OnCloudCatalogChanged()
        {
            // Re-runs node subscription for the same node so the mobile-node branch reads the
            // cloud's current node again, then refreshes the flags.
            UnsubscribeNodeEvents(_currentNode);
            SubscribeNodeEvents(_currentNode);

            UpdateLuminarMobileControls();
        }

        private void OnCurrentNodeChanged(CatalogNodeModel model)
        {
            // The old node is unsubscribed before the field is overwritten; otherwise its handlers
            // would keep firing for a node no longer shown. Both helpers skip a null model.
            UnsubscribeNodeEvents(_currentNode);

            _currentNode = model;

            SubscribeNodeEvents(_currentNode);

            UpdateLuminarMobileControls();
        }

        private void OnModuleChanged(NavigationToViewEnum view)
        {
            UpdateLuminarMobileControls();
        }

        private void OnImagesCountUpdated()
        {
            UpdateLuminarMobileControls();
        }

        private void ImportFromCloudCommandExecute()
        {
            CommandMediatorContainer.Instance
                .GetMediator<IDAMCommandMediatorContainer>()
                .CloudCommands.ImportImageFromCloud.Execute();
        }

        private void UpdateAppCommandExecute()
        {
            _eventAggregator.GetEvent<CheckForUpdates>().Publish();
        }

        private void MergeAccountExecute()
        {
            _eventAggregator.GetEvent<MergeAccount>()
                .Publish();
        }
        private void SubscribeContainerEvents()
        {
            // Current is null when no catalog is open; then no handler is attached, and
            // OnCurrentNodeChanged stays silent until CatalogChanged subscribes again.
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator
                    .CurrentNodeChanged += OnCurrentNodeChanged;
            }
        }

        private void UnsubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator
                    .CurrentNodeChanged -= OnCurrentNodeChanged;
            }
        }

        private void SubscribeNodeEvents(CatalogNodeModel model)
        {
            if (model == null)
            {
                return;
            }

            // For a mobile node, image counts are watched on the cloud's current node rather than
            // on the node itself. The support state is evaluated at once from the container's
            // selected model, so the message is right before any selection event arrives.
            if (model is LuminarMobileNodeModel)
            {
                _imageChangedSubscribeToken = _eventAggregator.GetEvent<SelectedImageModelChanged>()
                    .Subscribe(OnSelectedImageModelChanged);

                var cloudNodeModel = _mainContainer.Cloud?.NodeManager?.CurrentNode;
                if (cloudNodeModel != null)
                {
                    cloudNodeModel.ImagesCountUpdated += OnImagesCountUpdated;
                }
                
                UpdateIsSupportedStateVersion(_mainContainer.SelectedModel);
            }
            else
            {
                // Any other node has only its own image count watched.
                model.ImagesCountUpdated += OnImagesCountUpdated;
            }
        }

        private void UnsubscribeNodeEvents(CatalogNodeModel model)
        {
            if (model == null)
            {
                return;
            }

            // The branch is chosen by whether the aggregator token is set, which corresponds to
            // what SubscribeNodeEvents attached. Clearing the token at the end makes a second call
            // fall through to the plain image-count removal.
            if (_imageChangedSubscribeToken != null)
            {
                _eventAggregator.GetEvent<SelectedImageModelChanged>()
                    .Unsubscribe(_imageChangedSubscribeToken);

                var cloudNodeModel = _mainContainer.Cloud?.NodeManager?.CurrentNode;
                if (cloudNodeModel != null)
                {
                    cloudNodeModel.ImagesCountUpdated -= OnImagesCountUpdated;
                }

                _imageChangedSubscribeToken = null;
            }
            else
            {
                model.ImagesCountUpdated -= OnImagesCountUpdated;
            }
        }

        private void UpdateLuminarMobileControls()
        {
            UpdateIsLuminarMobilePlaceholderVisible();
            UpdateIsImportToEditButtonVisible();
        }

        private void UpdateIsLuminarMobilePlaceholderVisible()
        {
            // Example: in the mobile module, with a mobile node and a cloud node whose Images is
            // null or empty, the "!= true" test yields true and the placeholder shows. With one
            // image, Any() is true and it hides, and a null cloud node also hides it.
            var cloudNodeModel = _mainContainer.Cloud?.NodeManager?.CurrentNode;
            IsLuminarMobilePlaceHolderVisible =
                NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.LuminarMobile)
                && _currentNode is LuminarMobileNodeModel
                && cloudNodeModel != null
                && cloudNodeModel.Images?.Any() != true;
        }

        private void UpdateIsImportToEditButtonVisible()
        {
            // Reads IsLuminarMobilePlaceHolderVisible, so it is correct only when the placeholder
            // was updated first, as UpdateLuminarMobileControls does.
            IsImportToEditButtonVisible =
                NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Develop)
                && !IsLuminarMobilePlaceHolderVisible
                && _currentNode is LuminarMobileNodeModel;
        }


        private void UpdateIsSupportedStateVersion(IDAMImageModel image)
        {
            // Supported only for a non-null cloud image whose state passes
            // GetIsSupportedCloudState. A null selection or a local image yields false and the
            // update message.
            IsStateVersionSupported = image != null && image.IsCloudImage && image.GetIsSupportedCloudState();
            ButtonInfoMessage = IsStateVersionSupported
                ? ImportInfoMessage.Translate()
                : UpdateInfoMessage.Translate();
        }

        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            // Called only while a mobile node is current, because this handler is subscribed only
            // in that branch.
            UpdateIsSupportedStateVersion(parameters.SelectedModel);
        }
        #endregion
    }
}
