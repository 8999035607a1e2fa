using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Common.BatchProcessing.Models;
using Common.Files.Export;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Commands;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Settings;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Printing;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.ImportImagesDialog.ViewModels;
using Luminar.DAM.ImportImagesDialog.Views;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.PreferencesDialog.ViewModels;
using Luminar.DAM.PreferencesDialog.Views;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views.Dialogs;
using Prism.Events;

namespace Luminar4.MainContent.Mediators
{
    /// <summary>
    /// The manager class for the dialog mediator command.
    /// </summary>
    public class DialogMediatorCommandManager
    {
        #region Fields

        /// <summary>
        /// The main container instance.
        /// </summary>
        private readonly MainContainer _mainContainer;

        /// <summary>
        /// The panel visibility manager.
        /// </summary>
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;

        /// <summary>
        /// The mediator container instance.
        /// </summary>
        private readonly IDAMCommandMediatorContainer _damMediatorContainer;

        /// <summary>
        /// The IInstallerSettings instance.
        /// </summary>
        private IInstallerSettings _installerSettings;

        /// <summary>
        /// The IDAMSettings instance.
        /// </summary>
        private IDAMSettings _settings;

        /// <summary>
        /// The IEventAggregator instance
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The IDAMPathsProvider instance
        /// </summary>
        private readonly IDAMPathsProvider _pathsProvider;

        /// <summary>
        /// The IDialogCreator instance
        /// </summary>
        private readonly IDialogCreator _dialogCreator;

        /// <summary>
        /// The IApplicationInfo instance
        /// </summary>
        private readonly IApplicationInfo _applicationInfo;

        /// <summary>
        /// The IPluginHelper instance
        /// </summary>
        private readonly IPluginHelper _pluginHelper;

        /// <summary>
        /// Exports the gallery's selected images.
        /// </summary>
        private readonly IExportDialog _exportDialog;

        private readonly GalleryManager _galleryManager;

        private readonly ISignatureImagesService _signatureImagesService;

        /// <summary>
        /// Asks, before an export, about edits made with locked or paid tools.
        /// </summary>
        private readonly ExportLockEditsModel _exportLockEditsModel;

        private readonly EmailShareModel _emailShareModel;

        private readonly IPluginManager _pluginManager;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mainContainer">The main container.</param>
        /// <param name="panelsVisibilityManager">the panel visibility manager</param>
        public DialogMediatorCommandManager(MainContainer mainContainer,
            IDAMPanelsVisibilityManager panelsVisibilityManager,
            IInstallerSettings installerSettings,
            IDAMSettings settings,
            IEventAggregator eventAggregator,
            IDAMPathsProvider pathsProvider,
            IDialogCreator dialogCreator,
            IApplicationInfo applicationInfo,
            IPluginHelper pluginHelper,
            IExportDialog exportDialog,
            GalleryManager galleryManager,
            ISignatureImagesService signatureImagesService,
            ExportLockEditsModel exportLockEditsModel,
            IPrintModel printModel,
            NavigationModel batchNavigationModel,
            EmailShareModel emailShareModel,
            IPluginManager pluginManager)
        {
            _exportLockEditsModel = exportLockEditsModel;
            _emailShareModel = emailShareModel;
            _pluginManager = pluginManager;
            _exportDialog = exportDialog;
            _galleryManager = galleryManager;
            _signatureImagesService = signatureImagesService;
            _installerSettings = installerSettings;
            _settings = settings;
            _eventAggregator = eventAggregator;
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _applicationInfo = applicationInfo;
            _pluginHelper = pluginHelper;

            // Only these two dependencies are null-checked here; the other services are stored as
            // given and are first used when the preferences dialog is built.
            _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));

            // The command objects come from the shared mediator container, so assigning their
            // delegates here makes this instance the handler for every place that invokes
            // ImportImages or ShowPreferences.
            _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            _damMediatorContainer.NodeCommands.ImportImages.ActionExecute = ImportImagesExecute;
            _damMediatorContainer.NodeCommands.ImportImages.FunctionCanExecute = ImportImagesCanExecute;
            _damMediatorContainer.DamFilesCommands.ShowPreferences.ActionExecute = ShowPreferencesExecute;

            // The export and the quick exports of the file commands export the gallery's selected images.
            FilesCommandManager filesCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
            filesCommands.Export.ActionExecute = ShowExportDialog;
            filesCommands.Export.FunctionCanExecute = () => _galleryManager.GetFilteredMultiselectedImageModels().Count > 0;
            filesCommands.ExportWithPreviousParameters.ActionExecute = () => ExportSelectedImages(ExportParametersType.Parameters);
            filesCommands.ExportJPEG100.ActionExecute = () => ExportSelectedImages(ExportParametersType.JPEG100);
            filesCommands.ExportJPEG80.ActionExecute = () => ExportSelectedImages(ExportParametersType.JPEG80);
            filesCommands.ExportTIFF16.ActionExecute = () => ExportSelectedImages(ExportParametersType.TIFF16);
            filesCommands.ExportTIFF8.ActionExecute = () => ExportSelectedImages(ExportParametersType.TIFF8);
            // The file menu's model and the tab menu ask for the export through OpenExportDialog.
            _eventAggregator.GetEvent<OpenExportDialog>().Subscribe(ShowExportDialog, ThreadOption.UIThread, true);

            // Print and share by mail take the gallery's selection, the plug-in's Apply the image
            // edited; the batch processing window has its licence for a gate.
            filesCommands.Print.ActionExecute = printModel.Print;
            filesCommands.Print.FunctionCanExecute = filesCommands.Export.FunctionCanExecute;
            filesCommands.Email.ActionExecute = ShareByEmail;
            filesCommands.Email.FunctionCanExecute = () => _mainContainer.SelectedModel is { IsVideo: false };
            filesCommands.ExportToPlugin.ActionExecute = ExportToPlugin;
            filesCommands.ExportToPlugin.FunctionCanExecute = () => _pluginManager.IsPluginMode && _galleryManager.CurrentSelectedModel != null;
            BatchCommandManager batchCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().BatchCommands;
            batchCommands.ShowBatch.ActionExecute = batchNavigationModel.ShowBatch;
            batchCommands.ShowBatch.FunctionCanExecute = batchNavigationModel.CanShowBatch;

            // Subscriptions to the node manager belong to the catalog that is current at the
            // moment, so they must be dropped before a catalog switch and remade afterwards, or
            // handlers would stay attached to the old catalog's node manager.
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            _mainContainer.CatalogChanged += OnCatalogChanged;
            SubscribeContainerEvents();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Is invoked when the catalogs are changing.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        /// <summary>
        /// Is invoked when the catalog has changed.
        /// </summary>
        private void OnCatalogChanged()
        {
            // Unsubscribing first keeps the handler from being attached twice when the current
            // catalog did not actually change, since removing a handler that is not attached does
            // nothing.
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        /// <summary>
        /// Unsubscribes the container's events.
        /// </summary>
        private void UnsubscribeContainerEvents()
        {
            // Current may be null when no catalog is loaded; in that case there is nothing to
            // detach.
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.RootNodesInitialized -= NodeManagerOnRootNodesInitialized;
            }
        }

        /// <summary>
        /// Subscribes the container's events.
        /// </summary>
        private void SubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.RootNodesInitialized += NodeManagerOnRootNodesInitialized;
            }
        }

        /// <summary>
        /// The method for the 'ImportImages' command.
        /// </summary>
        /// <param name="folderModel">The folder node.</param>
        private void ImportImagesExecute(FolderNodeModel folderModel)
        {
            // A null folder means the command was invoked without a target, so the dialog lists
            // the folder tree instead of a single folder.
            var importImagesViewModel = folderModel != null ? 
                CreateImportImagesViewModelForSingleFolder(folderModel) : 
                CreateImportImagesViewModel();

            var dialog = new ImportImagesView
            {
                DataContext = importImagesViewModel,
                Owner = Application.Current.MainWindow,
            };

            // ShowDialog blocks until the dialog closes; the owner keeps it centred over and modal
            // to the main window.
            dialog.ShowDialog();
        }

        /// <summary>
        /// The method for the 'ShowPreferences' command.
        /// </summary>
        private void ShowPreferencesExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.OpenPreferences);

            // The catalog paths provider is passed as null when no catalog is loaded, so the view
            // model has to cope without it.
            var viewModel = new PreferencesViewModel(_installerSettings, _settings, _eventAggregator, _pathsProvider,
                _dialogCreator, _applicationInfo, _pluginHelper, _mainContainer.Current?.CatalogPathsProvider);
            // The returned task is not awaited, so the dialog may open before initialization
            // finishes.
            viewModel.InitAsync();

            var dialog = new PreferencesView
            {
                DataContext = viewModel,
                Owner = Application.Current.MainWindow,
            };

            dialog.ShowDialog();
        }

        /// <summary>
        /// The export dialog for the gallery's selected images (videos left out); they are exported
        /// with the parameters of its sections once it is confirmed.
        /// </summary>
        private void ShowExportDialog()
        {
            List<IDAMImageModel> models = _galleryManager.GetFilteredMultiselectedImageModels();
            IDAMImageModel first = models.FirstOrDefault();
            var viewModel = new ExportParametersViewModel(first?.Width ?? 0, first?.Height ?? 0, models.Count > 1, _dialogCreator, _signatureImagesService);
            var dialog = new ExportDialogView
            {
                DataContext = viewModel,
                Owner = Application.Current.MainWindow,
            };

            if (dialog.ShowDialog() == true)
            {
                Export(ExportParametersType.ExportLuminar, viewModel.GetFinalParameters(), models);
            }
        }

        /// <summary>
        /// Exports the gallery's selected images (videos left out) with the parameters of the given
        /// kind: the previous export's as they were saved, else the saved ones set to the kind.
        /// </summary>
        private void ExportSelectedImages(ExportParametersType parametersType)
        {
            ExportParameters saved = CommonSettings.Instance.ExportParameters;
            ExportParameters parameters = parametersType == ExportParametersType.Parameters
                ? saved?.Clone() ?? new ExportParameters()
                : ExportParameters.GetParameters(parametersType, saved, default);
            Export(parametersType, parameters, _galleryManager.GetFilteredMultiselectedImageModels());
        }

        /// <summary>
        /// Exports the images once the question about edits made with locked or paid tools lets it
        /// (asked only when such edits are there and the settings do not always apply without them).
        /// </summary>
        private void Export(ExportParametersType parametersType, ExportParameters parameters, List<IDAMImageModel> models)
        {
            _exportLockEditsModel.Export(() => _exportDialog.ExportSelectedImagesAsync(parametersType, parameters, models).DontAwaitLogError(), models);
        }

        /// <summary>
        /// Apply of a plug-in start: the image edited is exported at its own size, in the format of
        /// the host's image, back to that file (the plug-in's path validator gives it).
        /// </summary>
        private void ExportToPlugin()
        {
            var parameters = new ExportParameters { ResizeType = ResizeTypes.ActualSize, IsPluginMode = true };
            parameters.FileFormat = Path.GetExtension(_pluginManager.OriginalImagePath)?.ToLowerInvariant() switch
            {
                ".png" => FileFormats.PNG,
                ".tif" or ".tiff" => FileFormats.TIFF,
                ".gif" => FileFormats.Gif,
                _ => FileFormats.JPEG
            };
            Export(ExportParametersType.ExportLuminar, parameters, new List<IDAMImageModel> { _galleryManager.CurrentSelectedModel });
        }

        /// <summary>
        /// Shares the selected image by mail: the mail program gets it exported as a JPEG.
        /// </summary>
        private void ShareByEmail()
        {
            LuminarContainer container = _mainContainer.Current;
            var provider = new DAMExportInformationProvider(_mainContainer.SelectedModel, _pathsProvider, container.CatalogPathsProvider);
            _emailShareModel.ShareImageAsync(new[] { provider }, container.CatalogPathsProvider, container.CacheManager).DontAwaitLogError();
        }

        /// <summary>
        /// The method for the 'ImportImages' CanCommand.
        /// </summary>
        /// <returns>The value of whether the 'ImportImages' command can execute.</returns>
        private bool ImportImagesCanExecute()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            // Import is refused while any of the filters, editor, dual view or overlays modules is
            // showing.
            var isValidCanCommandModule = currentModule.NotIn(NavigationToViewEnum.Filters,
                                              NavigationToViewEnum.Editor, NavigationToViewEnum.DualView, 
                                          NavigationToViewEnum.Overlays);
            // Only true when the root folder exists and has at least one child; a null root or
            // null children list yields false through the == true comparison, as does a null
            // Current when no catalog is loaded.
            return _mainContainer.Current?.NodeManager.RootFolder?.Children?.HasItems() == true &&
                   !_panelsVisibilityManager.IsSearchVisible && isValidCanCommandModule;
        }

        /// <summary>
        /// Creates the import images view model for the specific folder.
        /// </summary>
        /// <param name="folderModel">The folder model.</param>
        /// <returns>The "ImportImagesViewModel" instance.</returns>
        private ImportImagesViewModel CreateImportImagesViewModelForSingleFolder(FolderNodeModel folderModel)
        {
            // A single folder is shown at level 1, the same top level the tree listing uses for
            // direct children of the root.
            return new ImportImagesViewModel(new NodeItemViewModel(folderModel, 1), 
                _mainContainer.Current.FolderImporter, _mainContainer.Current.NodeManager);
        }

        /// <summary>
        /// Creates the import images view model.
        /// </summary>
        /// <returns>The "ImportImagesViewModel" instance.</returns>
        private ImportImagesViewModel CreateImportImagesViewModel()
        {
            var items = new List<NodeItemViewModel>();

            // The argument 2 is passed as given to the node manager; each returned pair carries
            // the node's depth, which becomes its indentation level in the dialog.
            foreach (var (node, level) in _mainContainer.Current.NodeManager.GetNodeWithChildrenForRoot(2))
            {
                // Only folder nodes can be import targets, so other catalog node kinds are
                // skipped.
                if (node is FolderNodeModel folderModel)
                {
                    var nodeViewModel = new NodeItemViewModel(folderModel, level);
                    items.Add(nodeViewModel);
                }
            }

            return new ImportImagesViewModel(items, _mainContainer.Current.FolderImporter, _mainContainer.Current.NodeManager);
        }

        private void NodeManagerOnRootNodesInitialized()
        {
            // These handlers attach to the root folder each time root nodes are initialized and
            // are never detached here, so a repeated initialization on the same root would add
            // them again.
            _mainContainer.Current.NodeManager.RootFolder.FolderAdded += OnRootFolderFolderAdded;
            _mainContainer.Current.NodeManager.RootFolder.ChildRemoved += OnRootFolderChildRemoved;
        }

        private void OnRootFolderChildRemoved(CatalogNodeModel catalogNode)
        {
            // Removing a child can leave the root empty, which turns import availability off.
            _damMediatorContainer.NodeCommands.ImportImages.RaiseCanExecuteChanged();
        }

        private void OnRootFolderFolderAdded(FolderNodeModel folderNode)
        {
            // Adding a folder can make an empty library non-empty, which turns import availability
            // on.
            _damMediatorContainer.NodeCommands.ImportImages.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
