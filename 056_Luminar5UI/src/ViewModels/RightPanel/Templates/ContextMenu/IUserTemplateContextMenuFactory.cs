/*
 * Builds context menu items for templates, each menu taking the template model its items act on.
 * User collection templates get the fuller menu, wired to save-as-new, rename, delete and
 * show-in-explorer commands. Legacy templates get a menu that takes only a delete command.
 */
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Luminar5.Core.Templates.Models;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu
{
    public interface IUserTemplateContextMenuFactory
    {
        IEnumerable<ICommonMenuItem> GetUserCollectionTemplateMenu(INewTemplateModel templateModel, DelegateCommandBase saveAsNewCommand,
            DelegateCommandBase renameCommand, DelegateCommandBase deleteCommand, DelegateCommandBase showInExplorerCommand);

        IEnumerable<ICommonMenuItem> GetLegacyTemplateMenu(INewTemplateModel templateModel, DelegateCommandBase deleteCommand);
    }
}
