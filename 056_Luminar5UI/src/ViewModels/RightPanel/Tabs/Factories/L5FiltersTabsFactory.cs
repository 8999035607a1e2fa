/*
 * Builds the two right-panel edit tab buttons, Tools and Edits, each wrapping a newly created tab
 * view model. The factory keeps no state of its own: the constructor stores the injected services.
 * Each Create call passes a subset of them, plus the caller's arguments, positionally into the tab
 * constructor, then hands the same instrument collapser to the button. Calling a method twice
 * therefore yields two separate tabs that share these services.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Editor;
using Luminar5.UI.ViewModels.RightPanel.Tabs.ButtonTabs;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar.RightPanel.ViewModels.TabButtons;
using Luminar.RightPanel.ViewModels.Tabs;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Tabs.Factories
{
    /// <summary>
    /// L5 Filters and Tools tab factory.
    /// </summary>
    public class L5FiltersTabsFactory : IFiltersTabsFactory
    {
        /// <summary>
        /// Services captured once and passed on unchanged. Only the Tools tab gets the DTO factory,
        /// filter view factory, icon color provider and description provider. Only the Edits tab
        /// gets the history operation manager and history navigator. The aggregator, histogram
        /// manager, filters factory, both state reporters, collapser, composer storage, settings,
        /// availability provider, dispatcher and license checker go to both.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IHistogramManager _histogramManager;
        private readonly IFiltersDTOFactory _filtersDTOFactory;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IFilterViewFactory _filterViewFactory;
        private readonly IFilterIconsColorProvider _filterIconsColorProvider;
        private readonly IToolsFiltersTabStateReporter _toolsFiltersTabStateReporter;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICommonSettings _commonSettings;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly IDispatcher _dispatcher;
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;
        private readonly ILicenseChecker _licenseChecker;

        /// <summary>
        /// Constructor.
        /// </summary>
        public L5FiltersTabsFactory(IEventAggregator eventAggregator, IHistogramManager histogramManager, IFiltersDTOFactory filtersDTOFactory, IFiltersFactory filtersFactory, IFilterViewFactory filterViewFactory, IFilterIconsColorProvider filterIconsColorProvider, IToolsFiltersTabStateReporter toolsFiltersTabStateReporter, IRightPanelStateReporter rightPanelStateReporter, IRightPanelNavigationModel rightPanelNavigationModel, IImageComposerStorage composerStorage, ICommonSettings commonSettings, IInstrumentCollapser instrumentCollapser, IDispatcher dispatcher, IFiltersAvailabilityProvider filtersAvailabilityProvider, IImageOperationManager historyService, IHistoryNavigator historyNavigator, IDescriptionInfoProvider descriptionInfoProvider, ILicenseChecker licenseChecker)
        {
            // No argument is checked here; each is stored as given.
            _eventAggregator = eventAggregator;
            _histogramManager = histogramManager;
            _filtersDTOFactory = filtersDTOFactory;
            _filtersFactory = filtersFactory;
            _filterViewFactory = filterViewFactory;
            _filterIconsColorProvider = filterIconsColorProvider;
            _toolsFiltersTabStateReporter = toolsFiltersTabStateReporter;
            _rightPanelStateReporter = rightPanelStateReporter;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _composerStorage = composerStorage;
            _commonSettings = commonSettings;
            _instrumentCollapser = instrumentCollapser;
            _dispatcher = dispatcher;
            _filtersAvailabilityProvider = filtersAvailabilityProvider;
            _historyService = historyService;
            _historyNavigator = historyNavigator;
            _descriptionInfoProvider = descriptionInfoProvider;
            _licenseChecker = licenseChecker;
        }

        /// <inheritdoc />
        public ITabButton<IEditTabViewModel> CreateToolsButton(List<IExtendedGroupInfo> groups, string name)
        {
            // The tab is created first and the button only wraps it. The arguments are positional
            // and interleave services with the caller's groups and name, so their order must
            // follow the L5ToolsFiltersTabViewModel constructor; groups and name go into the tab
            // unchanged.
            return new ToolsTabButtonViewModel(new L5ToolsFiltersTabViewModel(_histogramManager, _filtersDTOFactory, _filtersFactory, _filterViewFactory, _filterIconsColorProvider, _toolsFiltersTabStateReporter,
                _rightPanelStateReporter, _instrumentCollapser, _composerStorage, groups, _commonSettings, _filtersAvailabilityProvider, _dispatcher, _eventAggregator, _licenseChecker, _descriptionInfoProvider, name), _instrumentCollapser);
        }

        /// <inheritdoc />
        public ITabButton<IEditTabViewModel> CreateEditsButton(string name)
        {
            // The Edits tab takes name first. Unlike the Tools tab, it gets the history operation
            // manager and navigator but no groups. The collapser goes both into the tab and to the
            // button.
            return new EditsTabButtonViewModel(
                new EditsTabViewModel(name, _eventAggregator, _filtersFactory, _composerStorage, _commonSettings, 
                    _instrumentCollapser, _toolsFiltersTabStateReporter, _dispatcher, _filtersAvailabilityProvider, _rightPanelStateReporter, _histogramManager,
                    _historyService, _historyNavigator,
                    _licenseChecker), _instrumentCollapser);
        }
    }
}
