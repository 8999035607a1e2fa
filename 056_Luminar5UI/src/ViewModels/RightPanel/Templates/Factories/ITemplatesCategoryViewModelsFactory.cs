/*
 * Builds the templates tab view model that lists a given template category.
 */
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public interface ITemplatesCategoryViewModelsFactory
    {
        ITemplatesTabViewModel GetTemplateCategoryList(INewTemplateCategoryModel templateCategory);
    }
}
