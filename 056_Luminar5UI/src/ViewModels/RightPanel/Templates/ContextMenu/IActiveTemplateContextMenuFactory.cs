using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.MenuItems;
using Luminar5.Core.Templates.Models;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu
{
    /// <summary>
    /// Defines factory for getting context menu items for active template.
    /// </summary>
    public interface IActiveTemplateContextMenuFactory
    {
        /// <summary>
        /// Gets context menu items for active template.
        /// </summary>
        public Task<IReadOnlyCollection<ICommonMenuItem>> GetActiveTemplateMenuAsync(INewTemplateModel templateModel,
            DelegateCommandBase saveCommand,
            DelegateCommandBase editCommand,
            DelegateCommandBase resetCommand);
    }
}
