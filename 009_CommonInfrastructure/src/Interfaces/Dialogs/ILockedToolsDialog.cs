using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Asks whether edits made with locked paid tools are applied or exported without them.
    /// </summary>
    public interface ILockedToolsDialog
    {
        bool IsActionApplied { get; }

        bool Show(LockedToolsDialogType dialogType, Action applyAction, ToolType toolType, Action cancelAction = null);
    }
}
