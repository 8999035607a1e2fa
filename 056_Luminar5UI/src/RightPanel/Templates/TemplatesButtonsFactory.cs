/*
 * Assembles the tab buttons of the templates panel. The first button wraps a templates tab whose
 * items are made from the template manager's categories as they stand when the call is made. The
 * second wraps a user collections tab built from the same view model factory, the tab navigator
 * and the purchased templates loader. Each call builds new buttons and view models.
 */
using System.Collections.Generic;
using System.Linq;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Luminar5.UI.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.RightPanel.Templates
{
    public class TemplatesButtonsFactory : ITemplatesButtonsFactory
    {
        private readonly ITemplatesViewModelsFactory _viewModelsFactory;
        private readonly ITemplatesManager _templatesManager;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;

        public TemplatesButtonsFactory(ITemplatesViewModelsFactory viewModelsFactory,
                                       ITemplatesManager templatesManager,
                                       ITemplatesTabNavigator tabNavigator,
                                       IPurchasedTemplatesLoader purchasedTemplatesLoader)
        {
            _viewModelsFactory = viewModelsFactory;
            _templatesManager = templatesManager;
            _tabNavigator = tabNavigator;
            _purchasedTemplatesLoader = purchasedTemplatesLoader;
        }

        /// <summary>
        /// Returns the templates tab, the default one, and the user collections' tab.
        /// </summary>
        public List<ITabButton<ITemplatesTabViewModel>> CrateTabButtons()
        {
            // List order sets tab order, so the templates tab comes first and the user collections
            // tab second.
            return new List<ITabButton<ITemplatesTabViewModel>>
                   {
                       CreateTemplatesButton(),
                       new UserCollectionTabButtonViewModel(new UserCollectionTabViewModel(_viewModelsFactory, _tabNavigator, _purchasedTemplatesLoader))
                   };
        }

        private ITabButton<ITemplatesTabViewModel> CreateTemplatesButton()
        {
            var viewModel = GetTemplatesTabViewModel();

            return new TemplatesTabButtonViewModel(viewModel);
        }

        private TemplatesTabViewModel GetTemplatesTabViewModel()
        {
            // Each category is turned into a tab item through the view model factory. ToList takes
            // a snapshot, so categories the manager gains later appear only after the buttons are
            // built again. An empty category list still produces a templates tab, just one with no
            // items.
            var categoriesViewModels = _templatesManager.Categories
                                                        .Select(_viewModelsFactory.CreateTemplatesTabItem)
                                                        .ToList();

            return _viewModelsFactory.CreateTemplatesTab(categoriesViewModels);
        }
    }
}
