/*
 * Builds context-menu items for a template from commands passed in by the caller, choosing by
 * TemplateType which commands apply. Each item pairs a translated label with a command, and an
 * item whose command resolves to null becomes a null entry rather than being left out. User
 * templates get all four entries, Legacy templates get only Delete, and other types get null
 * entries. For a Purchased model, GetUserCollectionTemplateMenu yields four nulls.
 */
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.UI;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.ViewModels;
using Luminar5.UI.Helpers;
using Prism.Commands;
using System.Collections.Generic;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;

public partial class TemplateContextMenuFactory(
	IApplicationInfo applicationInfo, 
	ITemplateCommandValidator templateCommandValidator) : IUserTemplateContextMenuFactory
{
    private readonly IApplicationInfo _applicationInfo = applicationInfo;
    private readonly ITemplateCommandValidator _templateCommandValidator = templateCommandValidator;

    /// <summary>
    /// A null model yields an empty sequence; otherwise the result always has four entries in the
    /// order Edit, Rename, Delete, Show in Explorer, some of which may be null.
    /// </summary>
    public IEnumerable<ICommonMenuItem> GetUserCollectionTemplateMenu(INewTemplateModel templateModel, DelegateCommandBase saveAsNewCommand,
        DelegateCommandBase renameCommand, DelegateCommandBase deleteCommand, DelegateCommandBase showInExplorerCommand)
    {
        if (templateModel is not null)
        {
            // No edit command is passed here, so GetEditCommand builds one with CreateEditCommand
            // for User templates.
            yield return CreateMenuItem("Edit".Translate(), GetEditCommand(templateModel));
			yield return CreateMenuItem("Rename".Translate(), GetRenameCommand(templateModel, renameCommand));
            yield return CreateMenuItem("Delete".Translate(), GetDeleteCommand(templateModel, deleteCommand));
            yield return CreateMenuItem("Show in Explorer".Translate(), GetShowInExplorerCommand(templateModel, showInExplorerCommand));
        }
    }
    
    /// <summary>
    /// Offers Delete only, which applies to User and Legacy templates; any other type yields a
    /// single null entry.
    /// </summary>
    public IEnumerable<ICommonMenuItem> GetLegacyTemplateMenu(INewTemplateModel templateModel, DelegateCommandBase deleteCommand)
    {
        if (templateModel is not null)
        {
            yield return CreateMenuItem("Delete".Translate(), GetDeleteCommand(templateModel, deleteCommand));
        }
    }
    
    /// <summary>
    /// A null command returns a null item instead of a disabled one.
    /// </summary>
    private static ICommonMenuItem CreateMenuItem(string name, DelegateCommandBase command) =>
	    command is null ? null : new SelectableMenuItem(name, command);
    
    /// <summary>
    /// Rename is offered for User templates only.
    /// </summary>
    private static DelegateCommandBase GetRenameCommand(INewTemplateModel templateModel, DelegateCommandBase saveCommand)
    {
        var command = templateModel.TemplateType switch
        {
            TemplateType.User => saveCommand,
            _ => null
        };
        return command;
    }
    
    /// <summary>
    /// Delete is offered for User and Legacy templates alike.
    /// </summary>
    private static DelegateCommandBase GetDeleteCommand(INewTemplateModel templateModel, DelegateCommandBase deleteCommand)
    {
        var command = templateModel.TemplateType switch
        {
            TemplateType.User => deleteCommand,
            TemplateType.Legacy => deleteCommand,
            _ => null
        };
        return command;
    }

    private static DelegateCommandBase GetShowInExplorerCommand(INewTemplateModel templateModel, DelegateCommandBase showInExplorerCommand)
    {
        var command = templateModel.TemplateType switch
        {
            TemplateType.User => showInExplorerCommand,
            _ => null
        };
        return command;
    }

    /// <summary>
    /// The ??= assigns to the parameter, so with no command passed a new command is created on
    /// every call.
    /// </summary>
    private DelegateCommandBase GetEditCommand(
	    INewTemplateModel templateModel,
	    DelegateCommandBase editCommand = null) =>
	    templateModel.TemplateType == TemplateType.User
		    ? editCommand ??= CreateEditCommand(templateModel)
		    : null;
}
