/*
 * Serves as the base view model for the right-panel develop frame, whose tabs come from a
 * deserialized panel layout. The constructor connects two analytics aggregators to the shared
 * event aggregator. One reads current filter values and the other reads quick-compare values. It
 * then builds the tab buttons and selects the first one. _currentTabButton tracks the selected tab
 * so that choosing the same button again is ignored, and navigating to the frame resets it to the
 * first button. Derived classes use GetButton and SetViewInRightPanel to switch tabs and
 * right-panel views.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Prism.Events;
using Common.Infrastructure.Logics;
using Luminar.Filters.DataModels.PanelItems;

namespace Luminar.RightPanel.ViewModels
{
    public abstract class DevelopViewModelBase : TabbedFrameViewModel<IEditTabViewModel>
    {
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly AnalyticsEventsAggregator<(string, Dictionary<string, string>)?> _analyticsEventsAggregator;
        private readonly AnalyticsEventsAggregator<object> _analyticsQuickCompareEventsAggregator;
        private readonly FilterValuesSaver _filterValuesSaver;
        private readonly QuickCompareValueSaver _quickCompareValueSaver;
        /// <summary>
        /// Built once in the constructor, in layout order; GetTabButtons hands this same list to
        /// the base class.
        /// </summary>
        private readonly List<ITabButton<IEditTabViewModel>> _tabButtons;

        /// <summary>
        /// Null only when the layout yields no buttons. Compared by reference in
        /// ChangeTabCommandExecute to skip re-selecting the active tab.
        /// </summary>
        private ITabButton<IEditTabViewModel>? _currentTabButton;

        /// <summary>
        /// Looked up again on every access through GetButton, so it throws if the layout has no
        /// Tools button or has more than one.
        /// </summary>
        public ITabButton<IEditTabViewModel> ToolsButton => GetButton(ButtonType.Tools);
        public ITabButton<IEditTabViewModel> EditsButton => GetButton(ButtonType.Filters);

        protected DevelopViewModelBase(
            IDispatcher uiDispatcher,
            FilterValuesSaver filterValuesSaver,
            QuickCompareValueSaver quickCompareValueSaver,
            IEventAggregator eventAggregator,
            IRightPanelNavigationModel rightPanelNavigationModel,
            IEditPanelLayoutDeserializer deserializer,
            ITabNavigator<IEditTabViewModel> tabNavigator,
            IImageComposerStorage composerStorage,
            IExtensionsManager extensionsManager)
            : base(uiDispatcher, tabNavigator, composerStorage)
        {
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _filterValuesSaver = filterValuesSaver;
            _quickCompareValueSaver = quickCompareValueSaver;

            // Both aggregators share the event aggregator but get separate data providers, so each
            // analytics stream reads from its own saver.
            FilterValuesProvider filterValuesProvider = new(_filterValuesSaver);
            _analyticsEventsAggregator = new(filterValuesProvider, eventAggregator);
            _analyticsQuickCompareEventsAggregator = new(new QuickCompareDataProvider(_quickCompareValueSaver), eventAggregator);
            RegisterEventsToSendAggregatedAnalytics();

            // Each button info from the layout becomes a button through Create; an empty layout
            // gives an empty list and a null current button.
            _tabButtons = [.. deserializer.GetButtonsInfo().Select(x => x.Create())];
            _currentTabButton = _tabButtons.FirstOrDefault();

            extensionsManager.BackgroundRemovalInstalled += OnBackgroundRemovalInstalled;
        }

        protected override List<ITabButton<IEditTabViewModel>> GetTabButtons() => _tabButtons;

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();

            // Because of this reset, a command for the first button right after navigation counts
            // as no change, while any other button still runs the base switch.
            _currentTabButton = _tabButtons.FirstOrDefault();
        }

        public virtual void Init() => SetFirstTab();

        public void SetCustomTab()
        {
            // Only records the Edits button as current without running the base switch, so a later
            // ChangeTabCommandExecute for that same button is skipped.
            _currentTabButton = EditsButton;
        }

        public void SetToolsTab()
        {
            _currentTabButton = ToolsButton;
        }

        private void RegisterEventsToSendAggregatedAnalytics()
        {
            // The two registration lists match except that only the quick-compare aggregator also
            // tracks FilterEnabledChanged; the forms with two type arguments also name the event's
            // payload type.
            _analyticsEventsAggregator.RegisterEvent<DocumentUnloaded>();
            _analyticsEventsAggregator.RegisterEvent<FilterValueChanged>();
            _analyticsEventsAggregator.RegisterEvent<FilterResetChanged>();
            _analyticsEventsAggregator.RegisterEvent<CurrentLayerChanged, ILayer>();
            _analyticsEventsAggregator.RegisterEvent<SelectedNodeModelChanged, CatalogNodeModel>();
            _analyticsEventsAggregator.RegisterEvent<ExportStarted>();
            _analyticsEventsAggregator.RegisterEvent<CloseAppEvent>();

            _analyticsQuickCompareEventsAggregator.RegisterEvent<DocumentUnloaded>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<FilterValueChanged>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<FilterEnabledChanged>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<FilterResetChanged>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<CurrentLayerChanged, ILayer>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<SelectedNodeModelChanged, CatalogNodeModel>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<ExportStarted>();
            _analyticsQuickCompareEventsAggregator.RegisterEvent<CloseAppEvent>();
        }

        protected override void ChangeTabCommandExecute(ITabButton<IEditTabViewModel> button)
        {
            // Reference comparison: picking the already active button does nothing, so the base
            // switch and the exit from brush mode run only on a real tab change.
            if (_currentTabButton != button)
            {
                base.ChangeTabCommandExecute(button);
                NavigationManager.Instance.ExitBrushModeAsync();
                _currentTabButton = button;
            }
        }

        /// <summary>
        /// Single throws when no tab, or more than one tab, has the requested type.
        /// </summary>
        protected ITabButton<IEditTabViewModel> GetButton(ButtonType filterGroupType) =>
            TabButtons.Single(x => x.GetTab().Type == filterGroupType);

        protected void SetViewInRightPanel(NavigationToViewRightPanelEnum mode) =>
            _rightPanelNavigationModel.SetView(mode);

        private void OnBackgroundRemovalInstalled()
        {
            // The layer properties view opens only when the setting asks for AI background removal
            // to be shown.
            if (CommonSettings.Instance.NeedShowAiBgRemoval)
                _rightPanelNavigationModel.ShowLayerPropertiesView();
        }
    }
}
