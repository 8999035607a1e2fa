/*
 * Hosts the templates panel as a tabbed view model. It follows tab changes from two sources: the
 * templates tab navigator, and the WPF Frame that the view hands over through LoadedCommand. It
 * also drives a Back button over that Frame's journal. OnNavigateTo and OnNavigateFrom pass
 * navigation on to the current tab and to the active-template view model, and subscribe or
 * unsubscribe events; OnNavigateTo also fetches the current document asynchronously for
 * OnDocumentChanged. When a tab change switches tab Type, _clearBackEntriesNeeded makes the next
 * Frame navigation wipe the back history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Navigation;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Containers;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.RightPanel.Templates;
using Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate;
using Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
    public class TemplatesViewModel : TabbedViewModel<ITemplatesTabViewModel>, IActiveTemplateContainer, INavigationItem
    {
        /// <summary>
        /// Built once by the buttons factory in the constructor and returned unchanged by
        /// GetTabButtons; SetCurrentViewModelFromSettings calls First on it, so the list must not
        /// be empty.
        /// </summary>
        private readonly List<ITabButton<ITemplatesTabViewModel>> _tabButtons;
        private readonly INavigationLogger _navigationLogger;
        private readonly IActiveTemplateViewModelsFactory _activeTemplateViewModelsFactory;
        private readonly IDocumentStateReporter _documentStateReporter;

        /// <summary>
        /// Supplied by the view through LoadedCommand and null until OnLoaded runs, so members that
        /// use it directly rely on the view having loaded first.
        /// </summary>
        private Frame _mainFrame;
        /// <summary>
        /// Set by ChangeTab and consumed, then reset, by CheckBackEntries on the next Frame
        /// navigation that carries a tab view model.
        /// </summary>
        private bool _clearBackEntriesNeeded;
        private DelegateCommand<Frame> _loadedCommand;
        private DelegateCommand _backCommand;

        public DelegateCommand<Frame> LoadedCommand
        {
            // Created on first read and cached, so every binding gets the same command instance.
            get { return _loadedCommand ?? (_loadedCommand = new DelegateCommand<Frame>(OnLoaded)); }
        }

        public DelegateCommand BackCommand
        {
            get { return _backCommand ?? (_backCommand = new DelegateCommand(BackCommandExecute)); }
        }

        /// <summary>
        /// Null when no tab is current; ChangeTab raises its change notification.
        /// </summary>
        public string BackTitle
        {
            get
            {
                var tabContent = CurrentTab;
                return tabContent?.Title;
            }
        }

        /// <summary>
        /// False until the Frame arrives; OnLoaded and CheckBackEntries raise its change
        /// notification, because Frame.CanGoBack is not observed on its own.
        /// </summary>
        public bool IsBackButtonVisible => _mainFrame?.CanGoBack ?? false;

        /// <summary>
        /// Not stored: each access asks the factory, so the navigation calls below go to whatever
        /// instance the factory returns at that moment.
        /// </summary>
        public IActiveTemplateViewModel ActiveTemplateViewModel =>
            _activeTemplateViewModelsFactory.GetTemplatesActiveTemplate();

        public TemplatesViewModel(IEventAggregator eventAggregator, IDispatcher uiDispatcher, DAMContainer container,
            ITemplatesButtonsFactory buttonsFactory, ITemplatesTabNavigator templatesTabNavigator,
            IActiveTemplateViewModelsFactory activeTemplateViewModelsFactory, IDocumentStateReporter documentStateReporter)
            : base(eventAggregator, uiDispatcher, container)
        {
            _activeTemplateViewModelsFactory = activeTemplateViewModelsFactory;
            _documentStateReporter = documentStateReporter;
            // Tabs chosen through the navigator are copied into CurrentTab.
            templatesTabNavigator.Navigated += OnTabNavigated;
            _tabButtons = buttonsFactory.CrateTabButtons();
            _navigationLogger = LoggersFactory.CreateNavigationLogger();
        }

        public void OnNavigateTo()
        {
            CurrentTab?.OnNavigateTo();
            // Picks the first tab only when none is current, so coming back to the panel keeps the
            // earlier tab.
            SetCurrentViewModelFromSettings();
            SubscribeEvents();
            ActiveTemplateViewModel.OnNavigateTo();
            // Not awaited; OnDocumentChanged runs whenever GetDocumentAsync completes.
            GlobalTaskExtensions.DontAwait(UpdateDocumentAsync());
        }

        public void OnNavigateFrom()
        {
            // Detaches the handler attached in OnLoaded.
            _mainFrame.Navigated -= NavigationServiceOnNavigated;
            UnSubscribeEvents();
            CurrentTab?.OnNavigateFrom();
            ActiveTemplateViewModel.OnNavigateFrom();
        }

        protected override List<ITabButton<ITemplatesTabViewModel>> GetTabButtons()
        {
            return _tabButtons;
        }

        protected override void SetCurrentViewModelFromSettings()
        {
            if (CurrentTab == null)
            {
                CheckButton(_tabButtons.First());
            }
        }

        protected override void ChangeTab(ITemplatesTabViewModel oldTab, ITemplatesTabViewModel newTab)
        {
            base.ChangeTab(oldTab, newTab);
            // Example: moving between two tabs of the same Type leaves history alone, while any
            // Type change, including to or from a null tab, asks for it to be cleared.
            _clearBackEntriesNeeded = oldTab?.Type != newTab?.Type;
            RaisePropertyChanged("BackTitle");
        }

        private void OnTabNavigated(ITemplatesTabViewModel newTab)
        {
            CurrentTab = newTab;
        }

        private async Task UpdateDocumentAsync()
        {
            var doc = await _documentStateReporter.GetDocumentAsync().FreeContext();
            OnDocumentChanged(doc);
        }

        private void OnLoaded(Frame mainFrame)
        {
            _mainFrame = mainFrame;
            RaisePropertyChanged("IsBackButtonVisible");
            _mainFrame.Navigated += NavigationServiceOnNavigated;
            // Ends the navigation log entry for the templates main view once the Frame is
            // available.
            _navigationLogger.End(NavigationToViewRightPanelEnum.TemplatesMainView);
        }

        private void NavigationServiceOnNavigated(object sender, NavigationEventArgs e)
        {
            // Only content that is a templates tab view model updates state; any other Frame
            // content is ignored.
            if (e.Content is ITemplatesTabViewModel tabVm)
            {
                CheckBackEntries();
                // History is cleared before CurrentTab changes, so the flag read in
                // CheckBackEntries comes from the previous ChangeTab.
                CurrentTab = tabVm;
            }
        }

        private void CheckBackEntries()
        {
            if (_clearBackEntriesNeeded)
            {
                ClearBackEntries();
                _clearBackEntriesNeeded = false;
            }
            RaisePropertyChanged("IsBackButtonVisible");
        }

        private void ClearBackEntries()
        {
            // RemoveBackEntry returns null once the back stack is empty, so the loop below drains
            // every entry; the guard skips it when there is nothing to remove.
            if (!_mainFrame.CanGoBack)
            {
                return;
            }
            while (_mainFrame.RemoveBackEntry() != null) ;
        }

        private void BackCommandExecute()
        {
            // Guard keeps GoBack from being called on an empty journal.
            if (_mainFrame.CanGoBack)
            {
                _mainFrame.GoBack();
            }
        }
    }
}
