/*
 * Creates the view model for a template shown inside a user collection, from its template model.
 */
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public interface IUserCollectionTemplateFactory
    {
        BaseCollectionTemplateViewModel CreateViewModel(INewTemplateModel templateModel);
    }
}
