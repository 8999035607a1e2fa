/*
 * Navigates to the given template model, returning an awaitable task.
 */
using Luminar5.Core.Templates.Models;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    public interface ITemplatesNavigator
    {
        Task NavigateToTemplateAsync(INewTemplateModel model);
    }
}
