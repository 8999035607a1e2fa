/*
 * Works out whether an empty-state component should be shown. It is shown only while the
 * image-list module is current and the derived class reports the current catalog node as empty.
 * The subscriptions form a chain: a catalog swap on the main container re-attaches to that
 * catalog's navigator, and a navigator node change re-attaches to that node's images-count event.
 * Module navigation, node changes and count updates all trigger a recomputation, which is queued
 * through the dispatcher. Subclasses supply IsEmptyState and may override the container
 * subscription hooks.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState
{
    /// <summary>
    /// Provides logic for determining the visibility of empty state components based on the container and subscribes to node model events.
    /// </summary>
    public abstract class BaseEmptyStateViewModel : ObservableItem
    {
        private readonly MainContainer _mainContainer;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Holds the node whose ImagesCountUpdated handler is attached, so that handler can be
        /// detached when the navigator reports another node. It is null until the first
        /// CurrentNodeChanged arrives.
        /// </summary>
        private CatalogNodeModel _currentNode;
        private bool _isVisible;

        /// <summary>
        /// Gets a value indicating whether the empty state component is visible.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Access to the MainContainer.
        /// </summary>
        protected MainContainer MainContainer => _mainContainer;

        protected BaseEmptyStateViewModel(MainContainer mainContainer, IEventAggregator eventAggregator, IDispatcher dispatcher)
        {
            _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _dispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));

            // Init runs inside the base constructor, so an override of SubscribeContainerEvents is
            // invoked before the derived constructor body has run.
            Init();
        }

        private void Init()
        {
            _mainContainer.CatalogChanged += OnCatalogChanged;
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            SubscribeContainerEvents();

            // Passing false for keepSubscriberReferenceAlive makes this a weak-reference
            // subscription, so the aggregator does not keep this view model alive.
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnModuleChanged, ThreadOption.UIThread, false);
        }

        /// <summary>
        /// Detaches from the outgoing catalog's navigator while Current still points to it;
        /// OnCatalogChanged attaches to the new one.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        private void OnCatalogChanged()
        {
            // Removing a handler that is not attached does nothing, so detaching first avoids a
            // double subscription whether or not CatalogChangingStarted ran before this.
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        private void OnCurrentNodeChanged(CatalogNodeModel model)
        {
            // The old node is detached before the reference is replaced; otherwise its count
            // updates would keep triggering refreshes.
            UnsubscribeNodeEvents(_currentNode);

            _currentNode = model;
            SubscribeNodeEvents(_currentNode);

            UpdateVisibility();
        }

        private void OnModuleChanged(NavigationToViewEnum view)
        {
            UpdateVisibility();
        }

        private void OnImagesCountUpdated()
        {
            UpdateVisibility();
        }

        protected virtual void SubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
            }
        }

        protected virtual void UnsubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
            }
        }

        private void SubscribeNodeEvents(CatalogNodeModel model)
        {
            if (model != null)
            {
                model.ImagesCountUpdated += OnImagesCountUpdated;
            }
        }

        private void UnsubscribeNodeEvents(CatalogNodeModel model)
        {
            if (model != null)
            {
                model.ImagesCountUpdated -= OnImagesCountUpdated;
            }
        }

        protected void UpdateVisibility()
        {
            // The work is queued rather than run inline, so IsVisible is set on the dispatcher's
            // thread and reads whatever _currentNode holds when the queued work runs.
            _dispatcher.BeginInvoke(() =>
            {
                IsVisible = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ImageListDAM)
                             && IsEmptyState(_currentNode);
            });
        }

        /// <summary>
        /// currentNode can be null before the navigator has reported any node.
        /// </summary>
        protected abstract bool IsEmptyState(CatalogNodeModel currentNode);
    }
}
