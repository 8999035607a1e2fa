/*
 * Builds the main overlays list. On navigation it wraps every stored overlay category in a view
 * model and sorts the results with the category comparer. While the tab is shown, it appends
 * categories reported by the purchased-overlays notifier. Leaving the tab unsubscribes, disposes
 * each category view model and clears the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Notifiers;
using System.Linq;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs
{
    /// <summary>
    /// View model with tabs for overlays main section.
    /// </summary>
    internal class OverlaysTabViewModel : BaseOverlaysTabContent
    {
        private ObservableCollection<BaseOverlayCategoryViewModel>? _categories;
        private readonly IOverlaysStorage _overlaysStorage;
        private readonly OverlayCategoryViewModelsFactory _overlayCategoryViewModelsFactory;
        private readonly IOverlaysNotifier _overlaysNotifier;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// One comparer instance per tab, used only for the sort in OnNavigateTo.
        /// </summary>
        private readonly OverlayCategoryComparer _overlayCategoryComparer = new OverlayCategoryComparer();
        
        /// <inheritdoc />
        public ObservableCollection<BaseOverlayCategoryViewModel>? Categories {
            get => _categories;
            private set => SetProperty(ref _categories, value);
        }
        
        /// <inheritdoc />
        public OverlaysTabViewModel(IOverlaysStorage overlaysStorage, OverlayCategoryViewModelsFactory overlayCategoryViewModelsFactory, IOverlaysNotifier overlaysNotifier, IDispatcher dispatcher)
        {
            _overlaysStorage = overlaysStorage;
            _overlayCategoryViewModelsFactory = overlayCategoryViewModelsFactory;
            _overlaysNotifier = overlaysNotifier;
            _dispatcher = dispatcher;
        }
        
        /// <inheritdoc />
        public override void OnNavigateTo()
        {
            // Subscribed on every navigation and removed in OnNavigateFrom, so calls must
            // alternate to keep a single handler attached.
            _overlaysNotifier.PurchasedOverlaysLoaded += OnPurchasedOverlaysLoaded;
            Categories = _overlaysStorage.GetAllOverlayCategories()
                .Select(CreateOverlayCategory)
                .ToSortedObservableCollection(_overlayCategoryComparer);
        }
        
        /// <inheritdoc />
        public override void OnNavigateFrom()
        {
            _overlaysNotifier.PurchasedOverlaysLoaded -= OnPurchasedOverlaysLoaded;
            Categories.ForEachNullSafe(x => x.Dispose());
            Categories = null;
            base.OnNavigateFrom();
        }

        /// <summary>
        /// Shared by the initial load and by purchase notifications, so both paths build category
        /// view models through the same factory.
        /// </summary>
        private BaseOverlayCategoryViewModel CreateOverlayCategory(IOverlayCategoryModel model)
        {
            return _overlayCategoryViewModelsFactory.CreateOverlayCategoryViewModel(model);
        }

        private void OnPurchasedOverlaysLoaded(IReadOnlyCollection<IOverlayCategoryModel> overlays)
        {
            // Queues the append on the dispatcher instead of running it inside the notifier's
            // call, so the bound collection is changed through the dispatcher.
            _dispatcher.BeginInvoke(() => AddOverlays(overlays));
        }

        private void AddOverlays(IReadOnlyCollection<IOverlayCategoryModel> overlays)
        {
            // New categories are appended at the end in the order received; the comparer sort from
            // OnNavigateTo is not applied to them.
            Categories.AddRange(overlays.Select(CreateOverlayCategory));
        }
    }
}
