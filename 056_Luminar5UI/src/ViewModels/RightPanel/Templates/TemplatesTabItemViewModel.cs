/*
 * Models one category row in the templates tab, showing at most four of its collections and
 * flagging whether more exist. The show-all command builds the full category list through the
 * factory the first time it runs and reuses it afterwards. Each time, it navigates to that list
 * and sends an analytics event named for the category.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.MVVM;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Prism.Commands;
using Prism.Events;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
    public class TemplatesTabItemViewModel : ObservableItem, ITemplatesTabItemViewModel
    {
        /// <summary>
        /// Maximum number of collections shown in the row before the see-all link is needed.
        /// </summary>
        private const int _showCount = 4;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplatesCategoryViewModelsFactory _viewModelsFactory;
        private INewTemplateCategoryModel _templateCategory;
        private ITemplatesTabViewModel _details;

        public ICommand ShowAllTemplates { get; }

        public INewTemplateCategoryModel TemplateCategory
        {
            get => _templateCategory;
            set
            {
                _templateCategory = value;
                RaisePropertyChanged(nameof(TemplateCategory));
            }
        }

        public bool IsShowedSeeAll { get; }

        public IEnumerable<ITemplateCollectionViewModel> TemplatesCollection { get; }

        public TemplatesTabItemViewModel(INewTemplateCategoryModel templateCategory,
            IEnumerable<ITemplateCollectionViewModel> templateCollections, ITemplatesTabNavigator tabNavigator,
            ITemplatesCategoryViewModelsFactory viewModelsFactory)
        {
            _tabNavigator = tabNavigator;
            _viewModelsFactory = viewModelsFactory;
            TemplateCategory = templateCategory;
            // Take is deferred, so every read of TemplatesCollection re-enumerates the source
            // passed in.
            TemplatesCollection = templateCollections.Take(_showCount);
            // Count enumerates both sequences. With six collections Take yields four and 6 > 4
            // makes the flag true; with four or fewer the counts are equal and the flag is false.
            IsShowedSeeAll = templateCollections.Count() > TemplatesCollection.Count();
            ShowAllTemplates = new DelegateCommand(OnShowAllTemplates);
        }

        private void OnShowAllTemplates()
        {
            // The details view model is created once and cached, so repeated clicks navigate to
            // the same instance and keep its state.
            if (_details == null)
                _details = _viewModelsFactory.GetTemplateCategoryList(TemplateCategory);

            _tabNavigator.Navigate(_details);

            // The analytics event is sent after navigation and uses the category's AnalyticsName,
            // not its display data.
            Analytics.Send(AnalyticsEventsEnum.ReopenedSectionFromIngredientsCategory, TemplateCategory.AnalyticsName);
        }
    }
}
