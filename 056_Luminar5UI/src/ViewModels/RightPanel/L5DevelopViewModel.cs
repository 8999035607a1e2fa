/*
 * Drives the develop right panel: it chooses between the tools and edits tabs and routes requests
 * to expand a filter or an instrument to the tools tab. A request that arrives while the right
 * panel shows another mode is stored in _tabLoadedHandler, subscribed to the private TabLoaded
 * event, and followed by a switch of the panel to Develop. OnNavigateTo raises TabLoaded near its
 * end, and the deferred handler unsubscribes itself before expanding. A request to show the edits
 * view works the same way through the _isEdits flag. Aggregator events, composer reinitialisation
 * and navigation start are all subscribed in the constructor.
 */
using Common.Core.Helpers.Development;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.ApplicationProgress.Helpers.Tasks.New;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Managers;
using Common.Infrastructure.Common.Providers.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ImageEvents;
using Common.Infrastructure.Events.LayersEvents;
using Common.Infrastructure.Events.NavigationEvents;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics.Development;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Managers.DirectoriesManager;
using Common.Web.Interfaces;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Tabs;
using Luminar.RightPanel.ViewModels;
using Luminar5.Core.Filters.Factories;
using Luminar5.Core.Filters.Factories.Filters;
using Luminar5.Core.Managers;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Tabs;
using Prism.Events;
using System;
using System.Threading.Tasks;
using IInstrument = Luminar.DAM.Infrastructure.ViewModels.Instruments.IInstrument;
using INavigationManager = Common.Infrastructure.Interfaces.Managers.INavigationManager;

namespace Luminar5.UI.ViewModels.RightPanel
{
    public class L5DevelopViewModel : DevelopViewModelBase, IDevelopViewModel, INavigationItem
    {
        private readonly INavigationManager _navigationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly IInstrumentsStorage _instrumentsStorage;
        private readonly IMaskNavigator _maskNavigator;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;

        /// <summary>
        /// Carries deferred expand requests until OnNavigateTo raises it after the tabs are set up.
        /// </summary>
        private event Action TabLoaded;
        /// <summary>
        /// Set when the edits view is requested while the panel is in another mode; OnNavigateTo
        /// then switches to the custom tab and clears it.
        /// </summary>
        private bool _isEdits;
        private bool _isEnabled;
        private readonly bool _isFirstFilterExpanded = true;
        /// <summary>
        /// The delegate last added to TabLoaded, kept so Expand can remove that same instance; each
        /// closure built by OnTabLoaded is a new delegate, so it could not be removed without this
        /// reference.
        /// </summary>
        private Action _tabLoadedHandler;

        protected override NavigationToViewRightPanelEnum PanelMode => NavigationToViewRightPanelEnum.Develop;

        public override string BackTitle => CurrentTab?.BackTitle;
        public override bool IsBackButtonVisible => false;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Subscribes to layer-added and editing-enabled aggregator events, composer
        /// reinitialisation, navigation start and both edits-view requests of the right panel
        /// model; none of these subscriptions are removed in this class.
        /// </summary>
        public L5DevelopViewModel(IDispatcher uiDispatcher, INavigationModel navigationModel,
            INavigationManager navigationManager, FilterValuesSaver filterValuesSaver, QuickCompareValueSaver quickCompareValueSaver,
            IEventAggregator eventAggregator, IRightPanelNavigationModel rightPanelNavigationModel,
            IEditPanelLayoutDeserializer deserializer, IImageComposerStorage composerStorage,
            IExtensionsManager extensionsManager, IInstrumentsStorage instrumentsStorage,
            IMaskNavigator maskNavigator)
            : base(uiDispatcher, filterValuesSaver, quickCompareValueSaver, eventAggregator, rightPanelNavigationModel,
                deserializer, null, composerStorage, extensionsManager)
        {
            _navigationManager = navigationManager;
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<LayerAdded>().Subscribe(OnNewLayerCreated);
            _eventAggregator.GetEvent<Common.Core.Events.DocumentEvents.EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged);

            _imageComposerStorage = composerStorage;
            _instrumentsStorage = instrumentsStorage;
            _maskNavigator = maskNavigator;
            _imageComposerStorage.ComposerReinit += OnComposerReinit;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            navigationModel.NavigationStarted += OnNavigationStarted;
            _rightPanelNavigationModel.SetEditsView += OnSetEditsView;
            _rightPanelNavigationModel.SelectCurrentEditInEditsView += OnSelectCurrentEditInEditsView;
        }

        /// <summary>
        /// The base is initialised before the tabs are built, and the tabs start from the JPG
        /// default layer info.
        /// </summary>
        public override void Init()
        {
            base.Init();

            InitTabs();

            InitRawDevelop();
        }

        /// <summary>
        /// Outside Develop the expansion is deferred until the panel has navigated to Develop;
        /// inside Develop it runs at once.
        /// </summary>
        public void ExpandFilter(FilterType filterType, AnalyticsEventsEnum? analyticsEvent)
        {
            if (!_rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop))
            {
                _tabLoadedHandler = OnTabLoaded(filterType, analyticsEvent);
                TabLoaded += _tabLoadedHandler;
                _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Develop);
            }
            else
            {
                Expand(filterType, analyticsEvent);
            }
        }

        private Action OnTabLoaded(FilterType filterType, AnalyticsEventsEnum? analyticsEvent)
        {
            return () => Expand(filterType, analyticsEvent);
        }

        /// <summary>
        /// Unsubscribing first makes a deferred handler run only once. The tools tab is checked and
        /// selected even when it is not a filters tab, and in that case nothing is expanded.
        /// </summary>
        private void Expand(FilterType filterType, AnalyticsEventsEnum? analyticsEvent)
        {
            TabLoaded -= _tabLoadedHandler;
            var filterTab = ToolsButton.GetTab() as L5ToolsFiltersTabViewModel;
            CheckButton(ToolsButton);
            SetToolsTab();
            if (filterTab == null)
            {
                return;
            }
            filterTab.ExpandFilter(filterType, analyticsEvent);
        }

        /// <summary>
        /// Like ExpandFilter, but the instrument path is asynchronous; inside Develop it is started
        /// without being awaited.
        /// </summary>
        public void ExpandInstrument(FilterType filterType, AnalyticsEventsEnum? analyticsEvent, bool navigateToMaskMode, NavigationToViewEnum navigation)
        {
            if (!_rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop))
            {
                _tabLoadedHandler = OnTabLoadedNavigateToInstrument(filterType, analyticsEvent, navigateToMaskMode, navigation);
                TabLoaded += _tabLoadedHandler;
                _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Develop);
            }
            else
            {
                Expand(filterType, analyticsEvent, navigateToMaskMode, navigation).DontAwaitLogError();
            }
        }

        /// <summary>
        /// The async lambda is returned as an Action, so TabLoaded returns at the first await and
        /// OnNavigateTo does not wait for the instrument to finish expanding.
        /// </summary>
        private Action OnTabLoadedNavigateToInstrument(FilterType filterType, AnalyticsEventsEnum? analyticsEvent, bool navigateToMaskMode, NavigationToViewEnum navigation)
        {
            return async () =>
            {
                await Expand(filterType, analyticsEvent, navigateToMaskMode, navigation);
            };
        }

        /// <summary>
        /// An unknown filter type returns before any tab changes. With navigateToMaskMode the mask
        /// mode is selected instead of expanding the instrument, and the analytics event is sent in
        /// both cases.
        /// </summary>
        private async Task Expand(FilterType filterType, AnalyticsEventsEnum? analyticsEvent,
            bool navigateToMaskMode, NavigationToViewEnum navigation)
        {
            TabLoaded -= _tabLoadedHandler;
            IInstrument instrument = _instrumentsStorage.Get(filterType);

            if (instrument == null)
            {
                return;
            }

            CheckButton(ToolsButton);
            SetToolsTab();

            if (navigateToMaskMode)
            {
                _maskNavigator.SelectMaskMode(navigation);
            }
            else
            {
                await instrument.ExpandAsync().FreeContext();
            }

            if (analyticsEvent.HasValue)
            {
                instrument?.SendAnalyticsEvent(analyticsEvent.Value);
            }
        }

        /// <summary>
        /// Forwarded only when the tools tab is a filters tab; otherwise the hook is silently
        /// dropped, and UnHookUserChange behaves the same way.
        /// </summary>
        public void HookUserChange(FilterType filterType, IUserAction userAction)
        {
            if (ToolsButton.GetTab() is L5ToolsFiltersTabViewModel filterTab)
            {
                filterTab.HookUserChange(filterType, userAction);
            }
        }

        public void UnHookUserChange(FilterType filterType, IUserAction userAction)
        {
            if (ToolsButton.GetTab() is L5ToolsFiltersTabViewModel filterTab)
            {
                filterTab.UnHookUserChange(filterType, userAction);
            }
        }

        /// <summary>
        /// A reinitialised composer collapses the filter that was last expanded, if the tools tab
        /// is a filters tab.
        /// </summary>
        private void OnComposerReinit()
        {
            if (ToolsButton.GetTab() is L5ToolsFiltersTabViewModel filterTab)
            {
                filterTab.CollapseLastExpanded();
            }
        }

        /// <summary>
        /// Gallery, home and recents first reset the right panel to Develop and then forward the
        /// mode to the tools tab. The listed modes return without forwarding, and any unlisted mode
        /// goes straight to forwarding. For example, Home sets the Develop view and then calls
        /// OnNavigateToModuleAsync(Home) on the tools tab.
        /// </summary>
        private async Task OnNavigationStarted(NavigationToViewEnum mode)
        {
            switch (mode)
            {
                case NavigationToViewEnum.PhotoGallery:
                case NavigationToViewEnum.Home:
                case NavigationToViewEnum.Recents:
                    SetViewInRightPanel(NavigationToViewRightPanelEnum.Develop);
                    break;

                case NavigationToViewEnum.None:
                case NavigationToViewEnum.Develop:
                case NavigationToViewEnum.AppSettings:
                case NavigationToViewEnum.DXBrowser:
                case NavigationToViewEnum.License:
                case NavigationToViewEnum.Create:
                case NavigationToViewEnum.Dialog:
                case NavigationToViewEnum.BrowseMore:
                case NavigationToViewEnum.HelpNDialogWindow:
                    return;
            }

            await ToolsButton.GetTab().OnNavigateToModuleAsync(mode).FreeContext();
        }

        /// <summary>
        /// Marks the edits tab to expand the current filter, then follows the same path as a plain
        /// edits-view request.
        /// </summary>
        private void OnSelectCurrentEditInEditsView()
        {
            EditsButton.GetTab().SetShouldExpandCurrentFilter();
            OnSetEditsView();
        }

        /// <summary>
        /// The flag is set before switching modes so that OnNavigateTo finds it once the panel is
        /// in Develop. Inside Develop the custom tab is applied at once and the flag is cleared.
        /// </summary>
        private void OnSetEditsView()
        {
            _isEdits = true;
            if (!_rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop))
            {
                _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Develop);
                return;
            }
            SetCustomTab();
            _isEdits = false;
            CheckButton(EditsButton);
        }

        private void TryExpandFirstFilter()
        {
            if (_isFirstFilterExpanded)
            {
                return;
            }

            if (ToolsButton.GetTab() is L5ToolsFiltersTabViewModel filterTab)
            {
                filterTab.ExpandFirstFilter();
            }
        }

        private void BringIntoViewFirstFilter()
        {
            if (ToolsButton.GetTab() is L5ToolsFiltersTabViewModel filterTab)
            {
                filterTab.BringIntoViewFirstFiltersGroup();
            }
        }

        private void InitRawDevelop()
        {
        }

        /// <summary>
        /// IsEnabled is false when there is no current composer. The pending edits switch is
        /// applied after the base navigation. Deferred expand handlers run only after tabs, events
        /// and the document are set up, and DevelopLoaded is published last.
        /// </summary>
        public override void OnNavigateTo()
        {
            IsEnabled = _imageComposerStorage.CurrentImageComposer != null;

            base.OnNavigateTo();

            if (_isEdits)
            {
                SetCustomTab();
                _isEdits = false;
                CheckButton(EditsButton);
            }

            SubscribeEvents();

            TryExpandFirstFilter();

            BringIntoViewFirstFilter();

            UpdateDocumentAsync().DontAwait();
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);

            TabLoaded?.Invoke();

            _eventAggregator.GetEvent<DevelopLoaded>().Publish();
        }

        /// <summary>
        /// Returning to the first tab before the base navigates away means the next visit starts
        /// there, unless an edits request or a deferred expand selects another tab.
        /// </summary>
        public override void OnNavigateFrom()
        {
            SetFirstTab();
            base.OnNavigateFrom();
            UnSubscribeEvents();
        }

        /// <summary>
        /// Back entries are cleared only when the tab type changes; two null tabs count as the same
        /// type.
        /// </summary>
        protected override bool NeedClearBackEntries(IEditTabViewModel oldTab, IEditTabViewModel newTab)
        {
            return oldTab?.Type != newTab?.Type;
        }

        private void InitTabs()
        {
            UpdateTabs(Common.Core.DataModels.Layers.DefaultLayerInfo.JpgLayerInfo);
        }

        private async Task UpdateDocumentAsync()
        {
            await Task.CompletedTask;
            // Passes the current composer, which may be null, to the base document handling.
            OnDocumentChanged(_imageComposerStorage.CurrentImageComposer);
        }

        /// <summary>
        /// Reruns OnNavigateTo through the TabbedFrameViewModel type when a layer is added; which
        /// body runs depends on how that member is declared there.
        /// </summary>
        private void OnNewLayerCreated()
        {
            ((TabbedFrameViewModel<IEditTabViewModel>)this).OnNavigateTo();
        }

        /// <summary>
        /// While the current module is RawInfo, editing-enabled changes are ignored and IsEnabled
        /// keeps its value.
        /// </summary>
        private void OnEditingEnabledChanged(bool isEnabled)
        {
            if (!_navigationManager.IsCurrentModule(NavigationToViewEnum.RawInfo))
            {
                IsEnabled = isEnabled;
            }
        }
    }
}
