/*
 * Declares the factory for template panel view models, extending the category list factory. It
 * builds one tab item per category and combines a list of such items into a templates tab. It also
 * supplies the user collections container, a user collection tab, collection groups and creativity
 * items. Groups come in two kinds: one for presets to display and one for suggested presets.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public interface ITemplatesViewModelsFactory : ITemplatesCategoryViewModelsFactory
    {
        ITemplatesTabItemViewModel CreateTemplatesTabItem(INewTemplateCategoryModel templateCategory);

        TemplatesTabViewModel CreateTemplatesTab(List<ITemplatesTabItemViewModel> templatesTabItems);

        UserCollectionsContainerViewModel GetUserCollections();

        BaseUserTemplatesTab GetUserCollection();
        
        /// <summary>
        /// This method returns presets to display, not suggested.
        /// </summary>
        ITemplateCollectionViewModel CreateTemplateGroup(INewTemplateCollectionModel templateCollectionModel);
        
        ITemplateCollectionViewModel CreateSuggestedTemplateGroup(INewTemplateCollectionModel templateCollectionModel);

        List<CreativityItemViewModel> GetCreativityItems();
    }
}
