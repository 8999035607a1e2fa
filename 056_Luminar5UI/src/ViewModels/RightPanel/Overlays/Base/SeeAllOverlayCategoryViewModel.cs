/*
 * Category view model that previews at most six overlays and opens a separate details tab for the
 * full list. The preview is cut from the sorted Children on every read, so it is re-announced
 * after each add or remove. Each count change recomputes whether See all is shown and whether the
 * preview spans one or two rows. The details tab is made once on first use, reused afterwards, and
 * reported to analytics on every opening.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Enums.Analytics;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Base
{
    internal abstract class SeeAllOverlayCategoryViewModel : BaseOverlayCategoryViewModel
    {
        /// <summary>
        /// Preview limit: SortedChildren holds at most this many items, and See all appears only
        /// when Children holds more.
        /// </summary>
        private static int _seeAllMaxCount = 6;

        private readonly ILayersTabNavigator _overlaysNavigator;
        private readonly OverlayTabsFactory _categoryDetailsFactory;
        private DelegateCommand _showDetailsCommand;
        private BaseLayersTabContent _detailsTab;
        private bool _isSeeAllVisible;
        private int _rowCount;

        public bool IsSeeAllVisible
        {
            get => _isSeeAllVisible;
            set => SetProperty(ref _isSeeAllVisible, value);
        }

        public int RowCount
        {
            get => _rowCount;
            set => SetProperty(ref _rowCount, value);
        }

        /// <summary>
        /// Returns a new collection on every read, so the view must be told to re-read it after
        /// each change.
        /// </summary>
        public ObservableCollection<IDisposable> SortedChildren => Children.Take(_seeAllMaxCount).ToObservableCollection();

        protected SeeAllOverlayCategoryViewModel(IOverlayCategoryModel categoryModel,
            OverlayViewModelsFactory overlayViewModelsFactory,
            ILayersTabNavigator overlaysNavigator,
            OverlayTabsFactory detailsFactory,
            IEventAggregator eventAggregator,
            IImageComposerStorage composerStorage)
            : base(categoryModel, 
                overlayViewModelsFactory,
                eventAggregator,
                composerStorage)
        {
            _overlaysNavigator = overlaysNavigator;
            _categoryDetailsFactory = detailsFactory;
        }

        public ICommand ShowDetailsCommand => _showDetailsCommand ??= new DelegateCommand(OnShowDetails);

        protected override void ChildrenCollectionChanged(int count)
        {
            // For example, 7 children give IsSeeAllVisible true and RowCount 2, 6 give false and
            // 2, and 1 or 0 give false and 1.
            IsSeeAllVisible = count > _seeAllMaxCount;
            RowCount = count > 1 ? 2 : 1;
        }

        protected void OnShowDetails()
        {
            // Created on the first click and reused on later ones, so each opening navigates to
            // the same tab instance.
            _detailsTab ??= _categoryDetailsFactory.CreateOverlayCategoryTab(CategoryModel);
            _overlaysNavigator.Navigate(_detailsTab);
            // A null localized name is sent as an empty string.
            Analytics.Send(AnalyticsEventsEnum.OverlaysCategory,
                AnalyticsEventCategory.OverlayLayers,
                CategoryModel.LocalizedName ?? "");
        }

        public override void Dispose()
        {
            // Disposes the first six children before base.Dispose drops Children; read after it,
            // SortedChildren would build every child anew and leave those past six undisposed.
            SortedChildren.ForEachNullSafe(x => x.Dispose());
            base.Dispose();
            _detailsTab?.Dispose();
            _detailsTab = null;
        }

        protected override void OnChildAdded(IOverlayModel model)
        {
            base.OnChildAdded(model);
            // Raised after the base has updated Children, so the rebuilt preview includes the new
            // overlay.
            RaisePropertyChanged(nameof(SortedChildren));
        }

        protected override void OnChildRemoved(IOverlayModel model)
        {
            base.OnChildRemoved(model);
            RaisePropertyChanged(nameof(SortedChildren));
        }
    }
}
