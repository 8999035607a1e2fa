/*
 * Builds the right-panel views and instrument view models for filter panels, keyed by the edit's
 * filter type. The constructor stores the injected services and creates one AI adjustments model.
 * Every view or view model request then constructs a fresh object, but the models behind them are
 * held once in fields. As a result, every erase, clone stamp, layer, preset or AI adjustments
 * panel made by one factory instance works over the same model. Filter types without a panel here
 * produce null rather than an exception, so callers must check the result.
 */
using System.IO.Abstractions;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.UI.Models.Modes;
using Luminar5.UI.Models.Modes.CloneStamp;
using Luminar5.UI.Models.Modes.Erase;
using Luminar5.UI.Models.RightPanel;
using Luminar5.UI.RightPanel.Filters.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Instruments;
using Luminar5.UI.ViewModels.RightPanel.Instruments.CloneStamp;
using Luminar5.UI.ViewModels.RightPanel.Instruments.Erase;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar5.UI.Views.RightPanel.Filters;
using Prism.Events;

namespace Luminar5.UI.RightPanel.Filters
{
    public class L5FilterViewFactory : IFilterViewFactory
    {
        private readonly IFileSystem _fileSystemApi;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly ICommonSettings _commonSettings;

        /// <summary>
        /// Shared by every erase view model this factory creates, whether it was requested as Erase
        /// or FeatheringBrush.
        /// </summary>
        private readonly L5EraseModel _eraseModel;
        private readonly LayerInstrumentModel _layerModel;
        private readonly PresetModel _presetModel;
        private readonly ITemplateResourceImagesProvider _imagesProvider;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly IToolsFiltersTabStateNotifier _filtersTabStateNotifier;
        private readonly IDialogCreator _dialogCreator;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Handed to every clone stamp instrument view model together with the single controls view
        /// model below, so all clone stamp panels see the same model state.
        /// </summary>
        private readonly L5CloneStampModel _cloneStampModel;
        private readonly AIAdjustmentsModel _aIAdjustmentsModel;
        /// <summary>
        /// One controls view model reused by each clone stamp instrument view model from either
        /// create method, rather than one per panel.
        /// </summary>
        private readonly CloneStampControlsViewModel _cloneStampViewModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _imageComposerStorage;
        /// <summary>
        /// Brush settings view model shared by the layer panels; only the layer case passes it on.
        /// </summary>
        private readonly PaintBrushSettingsViewModel _settingsViewModel;
        private readonly INavigationManager _navigationManager;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IMaskNavigator _maskNavigator;

        /// <summary>
        /// The availability and description providers are not kept in fields, because their only
        /// use is building the AI adjustments model below.
        /// </summary>
        public L5FilterViewFactory(IImageComposerStorage imageComposerStorage,
                                   L5EraseModel eraseModel,
                                   LayerInstrumentModel layerModel,
                                   L5CloneStampModel cloneStampModel,
                                   CloneStampControlsViewModel cloneStampViewModel,
                                   IEventAggregator eventAggregator,
                                   IDispatcher dispatcher,
                                   PaintBrushSettingsViewModel settingsViewModel,
                                   INavigationManager navigationManager,
                                   PresetModel presetModel,
                                   ITemplateResourceImagesProvider imagesProvider,
                                   IFileSystem fileSystemApi,
                                   IDAMPathsProvider pathsProvider,
                                   ICommonSettings commonSettings,
                                   IRightPanelStateReporter rightPanelStateReporter,
                                   IRightPanelNavigationModel rightPanelNavigationModel,
                                   IToolsFiltersTabStateNotifier filtersTabStateNotifier,
                                   IDialogCreator dialogCreator,
                                   IFiltersAvailabilityProvider filtersAvailabilityProvider,
                                   IExtensionsManager extensionsManager,
                                   IImageOperationManager historyService,
                                   IHistoryNavigator historyNavigator,
                                   IDescriptionInfoProvider descriptionInfoProvider,
                                   IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
                                   IFreemiumFeatureHelper freemiumFeatureHelper,
                                   IApplicationInfo applicationInfo,
                                   IMaskNavigator maskNavigator)
        {
            _fileSystemApi = fileSystemApi;
            _pathsProvider = pathsProvider;
            _commonSettings = commonSettings;
            _layerModel = layerModel;
            _eraseModel = eraseModel;
            _dispatcher = dispatcher;

            _cloneStampModel = cloneStampModel;
            _cloneStampViewModel = cloneStampViewModel;
            _eventAggregator = eventAggregator;
            _imageComposerStorage = imageComposerStorage;
            _settingsViewModel = settingsViewModel;
            _navigationManager = navigationManager;
            _presetModel = presetModel;
            _imagesProvider = imagesProvider;

            _rightPanelStateReporter = rightPanelStateReporter;
            _rightPanelNavigationModel = rightPanelNavigationModel;

            _filtersTabStateNotifier = filtersTabStateNotifier;
            _dialogCreator = dialogCreator;
            _extensionsManager = extensionsManager;
            _historyService = historyService;
            _historyNavigator = historyNavigator;

            _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _applicationInfo = applicationInfo;

            _maskNavigator = maskNavigator;
            // Created here rather than injected, so it lives exactly as long as this factory and
            // is shared by every AI adjustments view model the factory builds.
            _aIAdjustmentsModel = new AIAdjustmentsModel(FilterType.AIAdjustments,
                filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider);
        }

        public IEditFilterView GetEditView(IInstrument viewModel,
                                           bool isRaw,
                                           string editId)
        {
            // A new edit view is made on each call, wrapping the given instrument together with
            // the raw flag and edit id.
            return new EditFilterView(viewModel, isRaw, editId);
        }

        /// <summary>
        /// A copy of a panel is a new view over the same view model, as every panel is.
        /// </summary>
        public IFilterView GetFilterView(IInstrument viewModel, bool isCopy = false)
        {
            return new L5FilterView(viewModel);
        }

        public IInstrument CreateToolViewModel(IEditModel editModel,
                                               IInstrumentCollapser collapser,
                                               IEditsManager editManager)
        {
            // Chooses the view model class from the edit model's filter type; several kinds share
            // one class. For example, FilterType.ParagonCloneStamp falls through to the CloneStamp
            // case and yields a CloneStampInstrumentViewModel over the shared clone stamp model
            // and controls.
            switch (editModel.FilterType)
            {
                // The presets panel needs the file system, the DAM paths provider and the template
                // resource images provider in addition to the shared services.
                case FilterType.Templates:
                    return new PresetViewModel(
                        _presetModel,
                        collapser,
                        editManager,
                        editModel,
                        _imagesProvider,
                        _fileSystemApi,
                        _pathsProvider,
                        _imageComposerStorage,
                        _dispatcher,
                        _commonSettings,
                        _featuresDiscoverabilityHelper,
                        _freemiumFeatureHelper,
                        _applicationInfo);

                // The layers panel takes the widest set of services, covering navigation, history,
                // masks, extensions and right-panel state, besides the shared layer model and
                // brush settings.
                case FilterType.Layers:
                    return new LayerInstrumentViewModel(_layerModel,
                        collapser,
                        editManager,
                        _imageComposerStorage,
                        _settingsViewModel,
                        _navigationManager,
                        _eventAggregator,
                        _commonSettings,
                        _rightPanelStateReporter,
                        _filtersTabStateNotifier,
                        _extensionsManager,
                        _rightPanelNavigationModel,
                        _historyService,
                        _historyNavigator,
                        _featuresDiscoverabilityHelper,
                        _freemiumFeatureHelper,
                        _applicationInfo,
                        _maskNavigator);

                // Erase and FeatheringBrush produce the same kind of view model over the same
                // erase model, so the two filter types cannot be told apart by the panel they get.
                case FilterType.Erase:
                case FilterType.FeatheringBrush:
                    return new EraseInstrumentViewModel(_eraseModel,
                        _imageComposerStorage,
                        collapser,
                        editManager,
                        _commonSettings,
                        _dialogCreator,
                        _dispatcher,
                        _featuresDiscoverabilityHelper,
                        _freemiumFeatureHelper,
                        _applicationInfo);

                case FilterType.CloneStamp:
                case FilterType.ParagonCloneStamp:
                    return new CloneStampInstrumentViewModel(_cloneStampModel, _cloneStampViewModel, collapser, editManager, _commonSettings,
                        _featuresDiscoverabilityHelper, _freemiumFeatureHelper, _applicationInfo);

                // This case uses the factory-owned AI adjustments model built in the constructor.
                case FilterType.AIAdjustments:
                    return new AIAdjustmentsViewModel(_aIAdjustmentsModel, collapser, editManager, _commonSettings,
                        _featuresDiscoverabilityHelper, _freemiumFeatureHelper, _applicationInfo);

                // Any filter type without a case, for example one added to the enum later, gets
                // null. The caller then has no tool view model for that edit.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The erase and clone stamp panels of the tools tab, over their own edits manager; the
        /// filters factory names them by the kinds the document gives them (FeatheringBrush,
        /// ParagonCloneStamp). Any other type yields null.
        /// </summary>
        public IInstrument CreateEraseCloneToolViewModel(FilterType filterType,
                                                         IInstrumentCollapser collapser,
                                                         IEditsManager editManager)
        {
            // Builds with exactly the same arguments as the matching cases in CreateToolViewModel.
            // A change to either constructor call has to be made in both methods, or the two paths
            // will create differently configured panels.
            switch (filterType)
            {
                case FilterType.Erase:
                case FilterType.FeatheringBrush:
                    return new EraseInstrumentViewModel(_eraseModel, _imageComposerStorage, collapser, editManager,
                        _commonSettings, _dialogCreator, _dispatcher, _featuresDiscoverabilityHelper,
                        _freemiumFeatureHelper, _applicationInfo);

                case FilterType.CloneStamp:
                case FilterType.ParagonCloneStamp:
                    return new CloneStampInstrumentViewModel(_cloneStampModel, _cloneStampViewModel, collapser, editManager,
                        _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeatureHelper, _applicationInfo);

                default:
                    return null;
            }
        }
    }
}
