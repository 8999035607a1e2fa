/*
 * Creates the template view model used in user collections from a template model.
 */
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public interface ITemplateViewModelFactory
    {
        TemplateViewModel CreateTemplateViewModel(INewTemplateModel model);
    }
}
