/*
 * Keeps the add-layer tab's list of overlay category view models. On navigating to the tab it
 * builds one view model per category from the overlay storage and sorts them with a single
 * comparer; on navigating away it disposes and drops them. Changes reported by the deserializer's
 * OverlaysChanged event either replace the entry whose overlay type matches or append a new one,
 * and the collection edit is posted through the dispatcher. A lazily built command opens the
 * marketplace shop on the overlays category and sends analytics before and after.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Web.Helpers;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.UI.Services.Overlays;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Enums.Analytics;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Events.EventArgs;

namespace Luminar5.UI.ViewModels.LeftPanel.Layers
{
    public class AddNewLayerViewModel : BaseLayersTabContent
    {
        private const string _marketplaceCategory = "overlays";

        /// <summary>
        /// Null before the first OnNavigateTo and after each OnNavigateFrom; OnOverlaysChanged
        /// relies on that to ignore changes while the tab is not shown.
        /// </summary>
        private ObservableCollection<BaseOverlayCategoryViewModel> _categories;
        private readonly IOverlaysStorage _overlaysStorage;
        private readonly IEventAggregator _eventAggregator;
        private readonly OverlayCategoryViewModelsFactory _overlayCategoryViewModelsFactory;
        private readonly IDispatcher _dispatcher;

        private DelegateCommand _getMoreObjectsCommand;
        private bool _isChineseVersion;

        private readonly OverlayCategoryComparer _overlayCategoryComparer = new OverlayCategoryComparer();

        public ObservableCollection<BaseOverlayCategoryViewModel> Categories
        {
            get => _categories;
            private set => SetProperty(ref _categories, value);
        }

        public bool IsChineseVersion
        {
            get => _isChineseVersion;
            set => SetProperty(ref _isChineseVersion, value);
        }

        public ICommand GetMoreObjectsCommand =>
            _getMoreObjectsCommand ?? (_getMoreObjectsCommand = new DelegateCommand(OnGetMoreObjectsCommand));

        public AddNewLayerViewModel(IOverlaysStorage overlaysStorage, IEventAggregator eventAggregator,
                               OverlayCategoryViewModelsFactory overlayCategoryViewModelsFactory,
                               IOverlaysDeserializer overlaysDeserializer,
                               IDispatcher dispatcher, IApplicationInfo applicationInfo)
        {
            _overlaysStorage = overlaysStorage;
            _eventAggregator = eventAggregator;
            _overlayCategoryViewModelsFactory = overlayCategoryViewModelsFactory;
            _dispatcher = dispatcher;
            IsChineseVersion = applicationInfo.IsChineseVersion;
            // Subscribed once per instance here, not once per navigation, so the handler can run
            // while Categories is null.
            overlaysDeserializer.OverlaysChanged += OnOverlaysChanged;
        }

        public override void OnNavigateTo()
        {
            // Each visit builds a new collection, so its reference differs from any list already
            // captured by a pending OnOverlaysChanged callback.
            Categories = _overlaysStorage.GetAllOverlayCategories().Select(CreateOverlayCategory).
                    ToSortedObservableCollection(_overlayCategoryComparer);
        }

        public override void OnNavigateFrom()
        {
            // Each category view model is disposed before the reference is cleared, and the
            // resulting null makes pending dispatched edits skip the old list.
            Categories.ForEachNullSafe(x => x.Dispose());
            Categories = null;

            base.OnNavigateFrom();
        }

        private BaseOverlayCategoryViewModel CreateOverlayCategory(IOverlayCategoryModel model)
        {
            return _overlayCategoryViewModelsFactory.CreateOverlayCategoryViewModel(model);
        }

        private void OnOverlaysChanged(IOverlayCategoryModel categoryModel, OverlayType type)
        {
            // Snapshot of the list that is current when the event fires; both dispatched actions
            // compare it with Categories and do nothing if the tab was left or rebuilt in between.
            var categories = Categories;
            if (categories == null)
            {
                return;
            }

            // Matching is by overlay type only; if two entries share a type, only the first is
            // replaced.
            var categoryViewModel = categories.FirstOrDefault(x => x.CategoryModel.OverlayType == type);
            if (categoryViewModel != null)
            {
                var index = categories.IndexOf(categoryViewModel);
                BaseOverlayCategoryViewModel category = CreateOverlayCategory(categoryModel);
                // The index is taken and the new view model built on the calling thread; only the
                // list write runs on the dispatcher.
                _dispatcher.BeginInvoke(() => { if (Categories == categories) categories[index] = category; });
            }
            else
            {
                BaseOverlayCategoryViewModel category = CreateOverlayCategory(categoryModel);
                // Appended at the end, so categories that arrive later are not placed in the
                // comparer order set in OnNavigateTo.
                _dispatcher.BeginInvoke(() => { if (Categories == categories) categories.Add(category); });
            }
        }

        private void OnGetMoreObjectsCommand()
        {
            Analytics.Send(AnalyticsEventsEnum.OverlaysShopButtonLeftPanelClick, AnalyticsEventCategory.UserAll);
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(new MarketplaceShopEventArgs(category: _marketplaceCategory));
            Analytics.Send(AnalyticsEventsEnum.OverlaysShopShown);
        }
    }
}
