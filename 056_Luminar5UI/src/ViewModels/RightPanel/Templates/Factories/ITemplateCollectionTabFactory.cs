/*
 * Turns a template collection model into a templates tab view model, with a separate method for
 * suggested collections.
 */
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public interface ITemplateCollectionTabFactory
    {
        ITemplatesTabViewModel GetTemplateCollectionDetails(INewTemplateCollectionModel model);

        ITemplatesTabViewModel GetSuggestedTemplateCollectionDetails(INewTemplateCollectionModel model);
    }
}
