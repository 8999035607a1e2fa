/*
 * Hosts the layers panel as a tabbed frame whose default tab is a LayersViewModel it builds from
 * the injected services. The single tab button points at that tab. Tab changes arrive through the
 * ILayersTabNavigator: Navigated pushes the old tab onto BackStack and switches CurrentTab, and
 * BackNavigated returns to the tab left most recently. Adding a layer, the start of a new document
 * load and every navigate-to reset the panel to the default tab. Those two listeners are attached
 * in OnNavigateTo and detached in OnNavigateFrom. The LayerAdded subscription is also made once at
 * construction.
 */
using System;
using System.Collections.Generic;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.LayersEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Luminar5.Core.Layers;
using ILayerManipulator = Luminar5.Core.Layers.ILayerManipulator;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.Core.Templates.Navigation;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.LeftPanel.Button;
using Luminar5.UI.ViewModels.PreviewsControl;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Events;

namespace Luminar5.UI.ViewModels.LeftPanel.Layers
{
    public class LeftPanelViewModel : TabbedFrameViewModel<BaseLayersTabContent>, INavigationItem
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly LayersViewModel _layersTabViewModel;
        private readonly List<ITabButton<BaseLayersTabContent>> _tabButtons;
        private readonly ILayersTabNavigator _layersTabNavigator;
        private BaseLayersTabContent _previousTab;
        private SubscriptionToken _newLayerSubscription;
        protected override NavigationToViewRightPanelEnum PanelMode => NavigationToViewRightPanelEnum.LeftPanel;
        public override string BackTitle => Common.Localizer.Helpers.TranslatorExtension.Translate("Layers");

        public LeftPanelViewModel(
            IEventAggregator eventAggregator,
            IDispatcher uiDispatcher,
            IDocumentStateReporter documentStateReporter,
            LayersModel layersModel,
            ILayersPanelNavigationModel navigationModel,
            ILayersTabNavigator navigator,
            IOverlaysStorage overlaysStorage,
            OverlayCategoryViewModelsFactory overlayCategoryViewModelsFactory,
            IPreviewLoader previewLoader,
            ILayerManipulator layerCreator,
            IImageComposerStorage composerStorage,
            IImageOperationManager historyService,
            IInstrumentCollapser instrumentCollapser,
            IRenderManager renderManager,
            IOverlaysDeserializer overlaysDeserializer,
            IDialogCreator dialogCreator,
            IApplicationInfo applicationInfo)
            : base(uiDispatcher, navigator, composerStorage)
        {
            _eventAggregator = eventAggregator;
            _documentStateReporter = documentStateReporter;
            // A request from the navigation model to show the add-layer view runs the layers tab's
            // NewLayerCommand.
            navigationModel.ShowAddLayerView += ShowAddLayerTab;
            _layersTabViewModel = new LayersViewModel(
                layersModel, 
                uiDispatcher, navigator, 
                overlaysStorage, 
                overlayCategoryViewModelsFactory, 
                previewLoader, 
                layerCreator, 
                eventAggregator, 
                historyService, 
                composerStorage, 
                instrumentCollapser, 
                renderManager,
                overlaysDeserializer,
dialogCreator,
applicationInfo);
            // The list holds exactly one button, for the layers tab.
            _tabButtons = new List<ITabButton<BaseLayersTabContent>>();

            var layersTabButtonVM = new LayersTabButtonViewModel(_layersTabViewModel);
            _tabButtons.Add(layersTabButtonVM);

            _layersTabNavigator = navigator;

            // Must run last. SetDefaultTab navigates to _layersTabViewModel through
            // _layersTabNavigator, and OnNavigated must already be hooked up to record the result.
            Init();
        }

        public override void OnNavigateTo()
        {
            // Paired with the removal in OnNavigateFrom, so a new document load resets the tab
            // only while the panel is shown.
            _documentStateReporter.NewLoadStarted += OnNewLoadStarted;
            // The constructor already subscribed, so this check stops the first navigate-to, and
            // any later one where the token is still live, from adding a second handler.
            if (!_eventAggregator.GetEvent<LayerAdded>().Contains(_newLayerSubscription))
            {
                _newLayerSubscription = _eventAggregator.GetEvent<LayerAdded>().Subscribe(OnLayerAdded);
            }
            base.OnNavigateTo();
            // Runs after the base handling. It navigates only when some other tab is current.
            SetDefaultTab();
        }

        public override void OnNavigateFrom()
        {
            // The LayerAdded subscription is removed here and restored on navigate-to, so adding
            // a layer resets the tab only while this panel is shown.
            _eventAggregator.GetEvent<LayerAdded>().Unsubscribe(_newLayerSubscription);
            _documentStateReporter.NewLoadStarted -= OnNewLoadStarted;
            base.OnNavigateFrom();
        }

        public void ShowAddLayerTab()
        {
            _layersTabViewModel.NewLayerCommand.Execute(null);
        }

        protected override bool NeedClearBackEntries(BaseLayersTabContent oldTab, BaseLayersTabContent newTab)
        {
            // Type is non-virtual and is Layers for every BaseLayersTabContent, so the first test
            // is true only when exactly one tab is null, as on the very first navigation. Moving
            // to the layers tab also clears the back entries.
            return oldTab?.Type != newTab?.Type || IsDefaultTab(newTab);
        }

        protected override List<ITabButton<BaseLayersTabContent>> GetTabButtons() => _tabButtons;

        protected override void OnFrameContentChanged()
        {
            base.OnFrameContentChanged();
            // Back-button visibility depends on CurrentTab, so it is re-announced whenever the
            // frame content changes.
            RaisePropertyChanged(nameof(IsBackButtonVisible));
        }

        protected override void BackCommandExecute()
        {
            base.BackCommandExecute();

            // With an empty stack, only the base handling runs. Otherwise the popped tab replaces
            // the current one, with navigate-from called before navigate-to.
            if (BackStack.Count > 0)
            {
                BaseLayersTabContent tabContentToSet = BackStack.Pop();
                CurrentTab?.OnNavigateFrom();
                CurrentTab = tabContentToSet;
                CurrentTab.OnNavigateTo();

                RaisePropertyChanged(nameof(IsBackButtonVisible));
                RaisePropertyChanged(nameof(BackTitle));
            }
        }

        private void Init()
        {
            _layersTabNavigator.Navigated += OnNavigated;
            _layersTabNavigator.BackNavigated += OnBackNavigated;
            // Initial subscription. OnNavigateTo re-creates it only after OnNavigateFrom has
            // removed it.
            _newLayerSubscription = _eventAggregator.GetEvent<LayerAdded>().Subscribe(OnLayerAdded);
            SetDefaultTab();
        }

        private void OnLayerAdded()
        {
            SetDefaultTab();
        }

        private void OnNavigated(BaseLayersTabContent tab)
        {
            // The old tab is stacked only when it differs from the target. Navigating to the tab
            // already shown just re-runs its OnNavigateTo.
            if (CurrentTab != null && CurrentTab != tab)
            {
                BackStack.Push(CurrentTab);
                // Remembered for OnBackNavigated.
                _previousTab = CurrentTab;
                CurrentTab.OnNavigateFrom();
            }

            CurrentTab = tab;
            CurrentTab.OnNavigateTo();

            RaisePropertyChanged(nameof(BackTitle));
            RaisePropertyChanged(nameof(IsBackButtonVisible));
        }

        private void OnBackNavigated()
        {
            // Goes through the navigator, so OnNavigated stacks the current tab and updates
            // _previousTab. For example, layers to A sets previous to layers. A back then returns
            // to layers and sets previous to A, so repeated backs alternate between the two tabs.
            // With no previous tab, it falls back to the layers tab.
            _layersTabNavigator.Navigate(_previousTab ?? _layersTabViewModel);
        }

        private bool IsDefaultTab(BaseLayersTabContent tab) => tab == _layersTabViewModel;

        /// <summary>
        /// The button is hidden only while the layers tab itself is shown.
        /// </summary>
        public override bool IsBackButtonVisible => !IsDefaultTab(CurrentTab);

        /// <summary>
        /// The load task is not awaited. The reset happens as soon as a load starts.
        /// </summary>
        private void OnNewLoadStarted(System.Threading.Tasks.Task<IImageDocument> loadTask)
        {
            SetDefaultTab();
        }

        private void SetDefaultTab()
        {
            // This is a reference comparison. The switch goes through the navigator so that
            // OnNavigated keeps the back stack and notifications up to date.
            if (CurrentTab != _layersTabViewModel)
            {
                _layersTabNavigator.Navigate(_layersTabViewModel);
            }
        }
    }
}
