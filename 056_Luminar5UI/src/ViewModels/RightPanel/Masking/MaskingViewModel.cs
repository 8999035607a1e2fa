using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    /// <summary>
    /// The masking panel: the list of mask tools (the all-masks tab) and the tab of the tool opened
    /// from it, through the masking tab navigator, or by the mask tool that another panel asks for.
    /// </summary>
    public class MaskingViewModel : TabbedViewModel<BaseMaskingTabContent>, INavigationItem
    {
        private readonly AllMasksTabViewModel _allMasksTab;
        private readonly MaskingTabNavigator _tabNavigator;
        private readonly IEventAggregator _eventAggregator;
        private readonly List<ITabButton<BaseMaskingTabContent>> _tabButtons;
        private DelegateCommand _backCommand;
        private bool _isBackButtonVisible;

        public MaskingViewModel(IDispatcher uiDispatcher,
            IImageComposerStorage composerStorage,
            AllMasksTabViewModel allMasksTab,
            MaskingTabNavigator tabNavigator,
            IMaskNavigator maskNavigator,
            IEventAggregator eventAggregator)
            : base(uiDispatcher, composerStorage)
        {
            _allMasksTab = allMasksTab;
            _tabNavigator = tabNavigator;
            _eventAggregator = eventAggregator;
            _tabButtons = new List<ITabButton<BaseMaskingTabContent>> { new AllMasksTabButtonViewModel(allMasksTab) };

            // The panel and the navigators live as long as the program, so the subscriptions stay.
            _tabNavigator.Navigated += OnNavigated;
            _tabNavigator.BackNavigated += OnBackNavigated;
            if (maskNavigator is IMaskTab maskTab)
            {
                maskTab.NavigateMaskTab += OnNavigateMaskTab;
            }
        }

        /// <summary>
        /// A tool's tab is open: the back button returns to the list of mask tools.
        /// </summary>
        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            private set => SetProperty(ref _isBackButtonVisible, value);
        }

        public DelegateCommand BackCommand => _backCommand ??= new DelegateCommand(_tabNavigator.NavigateBack);

        /// <summary>
        /// The panel opens on the list of mask tools.
        /// </summary>
        public void OnNavigateTo()
        {
            SetFirstTab();
        }

        /// <summary>
        /// The tool's tab is left and its brush mode ended; the filters hear that the masking tab
        /// is gone.
        /// </summary>
        public void OnNavigateFrom()
        {
            CurrentTab?.Unload();
            CurrentTab = null;
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Publish();
        }

        protected override List<ITabButton<BaseMaskingTabContent>> GetTabButtons()
        {
            return _tabButtons;
        }

        protected override void ChangeTab(BaseMaskingTabContent oldTab, BaseMaskingTabContent newTab)
        {
            base.ChangeTab(oldTab, newTab);
            IsBackButtonVisible = newTab != null && newTab != _allMasksTab;
        }

        private void OnNavigated(BaseMaskingTabContent tab)
        {
            CurrentTab = tab;
        }

        private void OnBackNavigated()
        {
            if (CurrentTab != _allMasksTab)
            {
                CurrentTab?.Unload();
                CurrentTab = _allMasksTab;
            }
        }

        /// <summary>
        /// Opens the tab of the mask tool chosen elsewhere (the tools menu, the layer panel).
        /// </summary>
        private void OnNavigateMaskTab(NavigationToViewEnum maskView)
        {
            switch (maskView)
            {
                case NavigationToViewEnum.Brush:
                    _allMasksTab.ShowBrushCommand.Execute(null);
                    break;
                case NavigationToViewEnum.GradientMask:
                    _allMasksTab.ShowLinearGradientCommand.Execute(null);
                    break;
                case NavigationToViewEnum.RadialMask:
                    _allMasksTab.ShowRadialGradientCommand.Execute(null);
                    break;
            }
        }
    }
}
