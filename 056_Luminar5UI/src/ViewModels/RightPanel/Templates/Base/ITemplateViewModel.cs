/*
 * Exposes the template model that a template view model wraps.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Base
{
    public interface ITemplateViewModel
    {
        INewTemplateModel Model { get; }
    }
}
