using System.Threading.Tasks;
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.Helpers
{
    /// <summary>
    /// Only the user's own presets are edited, renamed and shown in their folder (as the
    /// templates' context menu offers); any template can be saved as a new preset.
    /// </summary>
    public class TemplateCommandValidator : ITemplateCommandValidator
    {
        public bool CanRename(INewTemplateModel templateModel) => IsUserTemplate(templateModel);

        public bool CanSaveAs(INewTemplateModel templateModel) => templateModel != null;

        public Task<bool> CanReviewAsync(INewTemplateModel templateModel) => Task.FromResult(IsUserTemplate(templateModel));

        public Task<bool> CanEditAsync(INewTemplateModel templateModel) => Task.FromResult(CanEdit(templateModel));

        public bool CanEdit(INewTemplateModel templateModel) => IsUserTemplate(templateModel);

        private static bool IsUserTemplate(INewTemplateModel templateModel) => templateModel?.TemplateType == TemplateType.User;
    }
}
