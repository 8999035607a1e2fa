/*
 * Base view model for a panel of tabs chosen by buttons. When the tab changes, it checks the
 * matching button and calls the navigation hooks. Once SubscribeEvents has run, it reacts on the
 * UI thread to new documents, current-layer changes and layer renames by pushing the layer to the
 * buttons. Subclasses supply the buttons and the initial tab from settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM;
using Luminar.DAM.Core.Containers;
using Luminar.RightPanel.Tabs.Buttons;
using Luminar.RightPanel.Tabs.Content.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Luminar.RightPanel.Tabs
{
    public abstract class TabbedViewModel<TContent> : ObservableItem where TContent : class, ITabContent
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _uiDispatcher;
        private readonly DAMContainer _container;

        private TContent _currentTab;
        private ILayer _currentLayer;
        private ICommand _changeTabCommand;

        private SubscriptionToken _documentSubscriptionToken;
        private SubscriptionToken _layerSubscriptionToken;
        private SubscriptionToken _layerNameSubscriptionToken;

        /// <summary>
        /// GetTabButtons runs on every read. UpdateTabs reads this twice and relies on both reads
        /// yielding the same button objects, so that Except can separate the closed buttons from
        /// the checked ones.
        /// </summary>
        public List<ITabButton<TContent>> TabButtons => GetTabButtons();

        public ICommand ChangeTabCommand => _changeTabCommand ?? (_changeTabCommand = new DelegateCommand<ITabButton<TContent>>(ChangeTabCommandExecute));

        public TContent CurrentTab
        {
            get => _currentTab;
            protected set
            {
                // The class constraint makes this a reference comparison, so assigning the current
                // tab again skips the hooks and the notification.
                if (_currentTab == value) return;

                TContent oldTab = _currentTab;
                TContent newTab = value;

                // ChangeTab runs before the field is updated, so during the hooks CurrentTab still
                // returns the old tab.
                ChangeTab(oldTab, newTab);

                _currentTab = value;
                RaisePropertyChanged();
            }
        }

        protected abstract List<ITabButton<TContent>> GetTabButtons();
        protected abstract void SetCurrentViewModelFromSettings();

        protected virtual void ChangeTab(TContent oldTab, TContent newTab)
        {
            foreach(ITabButton<TContent> tabButton in TabButtons)
            {
                // Buttons match by TypeName, not by reference. A null new tab leaves every button
                // unchecked, and two tabs sharing a name would both be checked.
                bool isChecked = tabButton.GetTab().TypeName.Equals(newTab?.TypeName);
                tabButton.IsChecked = isChecked;
            }

            oldTab?.OnNavigateFrom();
            newTab?.OnNavigateTo();
        }

        protected TabbedViewModel(IEventAggregator eventAggregator, IDispatcher uiDispatcher, DAMContainer container)
        {
            _eventAggregator = eventAggregator;
            _uiDispatcher = uiDispatcher;
            _container = container;
        }

        protected void SubscribeEvents()
        {
            // The tokens are kept so that UnSubscribeEvents can remove exactly these
            // subscriptions; the handlers are delivered on the UI thread.
            _documentSubscriptionToken =
                _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnDocumentChanged, ThreadOption.UIThread);
            _layerSubscriptionToken =
                _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
            _layerNameSubscriptionToken =
                _eventAggregator.GetEvent<LayerNameChanged>().Subscribe(OnLayerNameChanged, ThreadOption.UIThread);
        }

        protected void UnSubscribeEvents()
        {
            _eventAggregator.GetEvent<NewDocumentCreated>().Unsubscribe(_documentSubscriptionToken);
            _eventAggregator.GetEvent<CurrentLayerChanged>().Unsubscribe(_layerSubscriptionToken);
            _eventAggregator.GetEvent<LayerNameChanged>().Unsubscribe(_layerNameSubscriptionToken);
        }

        protected void CheckButton(ITabButton<TContent> button)
        {
            button.IsChecked = true;
            CurrentTab = button.GetTab();
        }

        protected virtual void OnDocumentChanged(IImageDocument document)
        {
            // With no tab chosen yet, the subclass restores one from settings; otherwise the
            // current tab is kept.
            if (CurrentTab == null)
            {
                SetCurrentViewModelFromSettings();
            }

            OnCurrentLayerChanged(document?.CurrentLayer);
        }

        protected virtual void ChangeTabCommandExecute(ITabButton<TContent> button)
        {
            // Click runs before the tab switch, so the button acts while CurrentTab is still the
            // old tab.
            button.Click();
            CurrentTab = button.GetTab();
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            // Nothing happens without an open document or when the layer is the one already
            // handled, so repeated events do not refresh the tabs again.
            if(_container.CurrentImageDocument == null || _currentLayer == layer) return;
            _currentLayer = layer;

            // The returned task is not awaited, so the tab update below starts without waiting for
            // brush mode to end.
            NavigationManager.Instance.ExitBrushModeAsync();

            UpdateTabs(layer);
        }

        private void OnLayerNameChanged(LayerNameChangedParameters parameters)
        {
            if (_currentLayer?.ID == parameters.LayerId)
            {
                foreach (ITabButton<TContent> bt in TabButtons)
                {
                    bt.UpdateLayerInfo(_currentLayer);
                }
            }
        }

        protected void UpdateTabs(ILayer layer)
        {
            List<ITabButton<TContent>> openedButtons = TabButtons.Where(tab => tab.IsChecked).ToList();
            List<ITabButton<TContent>> closedButtons = TabButtons.Except(openedButtons).ToList();

            // Checked buttons are updated synchronously, so the visible tab reflects the new layer
            // at once.
            foreach (ITabButton<TContent> button in openedButtons)
            {
                button.SetHighlight();
                button.SetCurrentLayer(layer);
            }

            foreach (ITabButton<TContent> button in closedButtons)
            {
                // Queued updates use the document's token, so cancelling it drops any update not
                // yet run; without a document the updates cannot be cancelled.
                CancellationToken cancellationToken = _container.CurrentImageDocument?.CancellationToken ?? CancellationToken.None;

                // Hidden buttons are updated later at DataBind priority. If no dispatcher was
                // given, they are not updated at all.
                _uiDispatcher?.InvokeAsync(() =>
                {
                    button.SetHighlight();
                    button.SetCurrentLayer(layer);
                }, DispatcherPriority.DataBind, cancellationToken);
            }
        }
    }
}
