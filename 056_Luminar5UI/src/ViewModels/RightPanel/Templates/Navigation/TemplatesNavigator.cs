/*
 * Opens the collection tab that holds a given template and scrolls to that template.
 * NavigateToTemplateAsync first waits for the templates tab page when nothing listens for tab
 * navigation. It then asks the tab navigator to show a detail tab built from the template's
 * collection, and finally scrolls the template into view. TemplatesTabNavigator carries the
 * request to whatever subscribes to Navigated.
 */
using Common.Infrastructure.Common.Extensions;
using Luminar.Filters.Tabs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using System;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    public class TemplatesNavigator : ITemplatesNavigator
    {
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ITemplateCollectionTabFactory _collectionTabFactory;
        private readonly ITemplatesViewModelsFactory _factory;
        public TemplatesNavigator(ITemplatesTabNavigator tabNavigator, ITemplatesProvider templatesProvider,
            ITemplateCollectionTabFactory collectionTabFactory, ITemplatesViewModelsFactory factory)
        {
            _tabNavigator = tabNavigator;
            _templatesProvider = templatesProvider;
            _collectionTabFactory = collectionTabFactory;
            _factory = factory;
        }

        public async Task NavigateToTemplateAsync(INewTemplateModel templateModel)
        {
            // Only non-promo templates of the Default type are navigated to; null, promo or other
            // types return without doing anything.
            if (templateModel != null 
                && !templateModel.IsPromo 
                && templateModel.GetIs(TemplateType.Default))
            {
                await WaitTemplatesLoadedAsync().KeepContext();
                // A new detail tab is built on every navigation, always in the plain,
                // non-suggested flavour.
                _tabNavigator.Navigate(GetTemplatesTab(templateModel));
                await TemplatesNavigationHelper.ScrollToTemplateAsync(templateModel).FreeContext();
            }
        }

        private ITemplatesTabViewModel GetTemplatesTab(INewTemplateModel templateModel)
        {
            var collection = _templatesProvider.GetCollectionByTemplate(templateModel);
            return _collectionTabFactory.GetTemplateCollectionDetails(collection);
        }

        /// <summary>
        /// A subscriber to Navigated counts as sign that the tab UI is ready. Without one, this
        /// waits for a TemplatesTabPage to appear, up to the helper's ten-second timeout.
        /// </summary>
        private async ValueTask WaitTemplatesLoadedAsync()
        {
            if (!_tabNavigator.CanNavigate())
            {
                await TemplatesNavigationHelper.WaitTemplatesLoadedAsync().KeepContext();
            }
        }
    }

    /// <summary>
    /// Navigate only raises Navigated, so with no subscriber the request does nothing; CanNavigate
    /// reports whether any subscriber exists.
    /// </summary>
    internal class TemplatesTabNavigator : ITemplatesTabNavigator, ITabNavigator<ITemplatesTabViewModel>
    {
        public event Action<ITemplatesTabViewModel> Navigated;
        public event Action BackNavigated;

        public void Navigate(ITemplatesTabViewModel tabContent)
            => Navigated?.Invoke(tabContent);

        public bool CanNavigate()
            => Navigated != null;
    }
}
