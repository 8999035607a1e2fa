/*
 * Filter factory that grants a view to a filter only when the effects layout has an entry for its
 * filter type, and builds each filter's item factory from that same layout. The layout JSON is
 * read and parsed on first use through an EffectsLayoutDeserializer over an EffectsLayoutProvider,
 * then cached for the factory's lifetime, so GetOrCreateView and GetFilterItemsFactory share one
 * EffectsLayoutInfo. Most constructor arguments only pass through to FiltersFactoryBase. The ones
 * kept in fields here are handed to every L5FilterItemsFactory.
 */
using System.IO.Abstractions;
using Common.Brush.ViewModels;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.Core.Models.Catalog;
using Common.Core.Models.History;
using Common.Core.Models.Picker;
using Common.Filters.Interfaces;
using Common.HorizonControl.ViewModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Filters = Common.Infrastructure.Enums.Filters;
using Common.Infrastructure.Exceptions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Services;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Messages;
using Common.LinearGradient.ViewModels;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Tabs;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Luminar5.Core.Effects.EffectsLayout;
using Luminar5.Core.Effects.EffectsLayout.DataModels;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Luminar5.Core.Providers;
using Prism.Events;

namespace Luminar5.Core.Filters.Factories
{
    internal class L5FiltersFactory : FiltersFactoryBase
    {
        /// <summary>
        /// These services are passed to each L5FilterItemsFactory. All of them also go to the base
        /// constructor except the histogram manager and the picker model.
        /// </summary>
        private readonly IPathsProvider _pathsProvider;
        private readonly IHistogramManager _histogramManager;
        private readonly IDialogCreator _dialogCreator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Built in the constructor rather than injected, so the layout source cannot be replaced
        /// through the container.
        /// </summary>
        private readonly EffectsLayoutDeserializer _deserializer;
        private readonly PickerModel _pickerModel;
        /// <summary>
        /// Cache for the parsed layout. It is null until GetEffectsLayout first stores a parse
        /// result and is never cleared after that.
        /// </summary>
        private EffectsLayoutInfo _effectsLayout;
        private readonly ICommonSettings _commonSettings;

        /// <summary>
        /// The base call passes freemiumFeatureHelper before processingStatusReporter and
        /// steplessHistoryManager, which differs from this signature's order. Match it to the base
        /// constructor's parameters when editing.
        /// </summary>
        public L5FiltersFactory(
            IEffectsFactory effectsFactory,
            IFilterViewFactory filterViewFactory,
            IDispatcher dispatcher,
            IPathsProvider pathsProvider,
            IHistogramManager histogramManager,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            IDialogCreator dialogCreator,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            IOnlineUrls onlineUrls,
            IFiltersDTOFactory filtersDTOFactory,
            IViewModelsLocator viewModelsLocator,
            LinearGradientSettingsViewModel linearSettingsViewModel,
            IPreviewLoader previewLoader,
            IPathValidator pathValidator,
            ICommonSettings commonSettings,
            IDocumentStateReporter documentStateReporter,
            IRightPanelStateReporter rightPanelStateReporter,
            IInstrumentsStorage instrumentsStorage,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier,
            HorizonSettingsViewModel horizonSettingsViewModel,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IMaskNavigator maskNavigator,
            IEventAggregator eventAggregator,
            PickerModel pickerModel,
            IRenderManager renderManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IAssetsLoader assetsLoader,
            IFileSystem fileSystem,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            IBrushHistoryManager brushHistoryManager,
            IImageOperationManager imageOperationManager,
            IDescriptionInfoProvider descriptionInfoProvider,
            SteplessHistoryManager steplessHistoryManager,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IProcessingStatusReporter processingStatusReporter,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo)
            : base(
                effectsFactory,
                filterViewFactory,
                dispatcher,
                pathsProvider,
                brushSettingsViewModel,
                radialSettingsViewModel,
                dialogCreator,
                navigationManager,
                collapser,
                onlineUrls,
                filtersDTOFactory,
                viewModelsLocator,
                linearSettingsViewModel,
                previewLoader,
                pathValidator,
                commonSettings,
                documentStateReporter,
                rightPanelStateReporter,
                instrumentsStorage,
                toolsFiltersTabStateNotifier,
                horizonSettingsViewModel,
                editsManager,
                maskManager,
                maskNavigator,
                eventAggregator,
                renderManager,
                filtersAvailabilityProvider,
                assetsLoader,
                fileSystem,
                extensionsManager,
                licenseChecker,
                brushHistoryManager,
                imageOperationManager,
                descriptionInfoProvider,
                featuresDiscoverabilityHelper,
                freemiumFeatureHelper,
                processingStatusReporter,
                steplessHistoryManager,
                applicationInfo)
        {
            // These checks make a missing service fail at construction rather than when a filter
            // is first built. The dispatcher is stored as given.
            _histogramManager = histogramManager.OrThrowIfNull(nameof(histogramManager));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _dialogCreator = dialogCreator.OrThrowIfNull(nameof(dialogCreator));
            _pickerModel = pickerModel.OrThrowIfNull(nameof(pickerModel));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _instrumentCollapser = collapser.OrThrowIfNull(nameof(collapser));
            _commonSettings = commonSettings.OrThrowIfNull(nameof(commonSettings));
            _applicationInfo = applicationInfo.OrThrowIfNull(nameof(applicationInfo));
            _dispatcher = dispatcher;
            // The layout is not read here. GetEffectsLayout defers parsing until a filter first
            // needs it.
            _deserializer = new EffectsLayoutDeserializer(new EffectsLayoutProvider());
        }

        /// <summary>
        /// A filter whose type has no layout entry gets null instead of a view from the base.
        /// </summary>
        public override IFilterView GetOrCreateView(IFilterDTO filter, bool isCopy = false)
        {
            if (CanCreateFilterView(ToFilterType(filter)))
            {
                return base.GetOrCreateView(filter, isCopy);
            }

            return null;
        }

        /// <summary>
        /// Example: if the layout JSON has keys that map to only two filter types, every other
        /// filter returns false here. Keys that failed to map were dropped when the layout was
        /// read, so those filters get no view either.
        /// </summary>
        private bool CanCreateFilterView(FilterType filterType)
        {
            // The first call triggers the parse. This needs the parsed layout to contain an
            // AdjustmentLayers map, because otherwise EffectsLayout is null.
            return GetEffectsLayout().EffectsLayout.ContainsKey(filterType);
        }

        protected override IFilterItemsFactory GetFilterItemsFactory(FilterModel filterModel)
        {
            // Every item factory receives the same cached EffectsLayoutInfo instance.
            var effectsLayout = GetEffectsLayout();

            // ImageComposerStorage comes from the base class. The other arguments are the fields
            // captured in the constructor.
            IFilterItemsFactory filterItemsFactory = new L5FilterItemsFactory(
                filterModel,
                effectsLayout,
                _dialogCreator,
                ImageComposerStorage,
                _pathsProvider,
                _histogramManager,
                _pickerModel,
                _eventAggregator,
                _instrumentCollapser,
                _commonSettings,
                _applicationInfo,
                _dispatcher);
            return filterItemsFactory;
        }

        /// <summary>
        /// The first call parses the JSON and stores it, and later calls return the stored object.
        /// </summary>
        private EffectsLayoutInfo GetEffectsLayout()
        {
            // A null parse result is not cached, so the next call parses again. No lock guards
            // this, so two threads that both find the cache empty may each parse, and the last
            // assignment is kept.
            return _effectsLayout ?? (_effectsLayout = _deserializer.GetEffectsLayout());
        }
    }
}
