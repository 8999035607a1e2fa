/*
 * Declares checks that decide whether template commands may run for a given template model; review
 * and edit checks can be awaited, and edit also has a synchronous form.
 */
using Luminar5.Core.Templates.Models;
using System.Threading.Tasks;

namespace Luminar5.UI.Helpers
{
    public interface ITemplateCommandValidator
    {
        bool CanRename(INewTemplateModel templateModel);

        bool CanSaveAs(INewTemplateModel templateModel);

        Task<bool> CanReviewAsync(INewTemplateModel templateModel);

        Task<bool> CanEditAsync(INewTemplateModel templateModel);

        bool CanEdit(INewTemplateModel templateModel);
    }
}
