/*
 * Runs an export action directly, or through a dialog when the selected images use locked tools
 * and the user's settings do not say to apply without them. The locked-tool type comes from the
 * images' state settings.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Models.Export;

public class ExportLockEditsModel
{
    private readonly IDAMSettings _damSettings;
    private readonly ILockedToolsHelper _lockedToolsHelper;
    private readonly ILockedToolsDialog _lockedToolsDialog;
    private readonly IStateManager _stateManager;

    public ExportLockEditsModel(IDAMSettings damSettings, ILockedToolsHelper lockedToolsHelper,
        ILockedToolsDialog lockedToolsDialog, IStateManager stateManager)
    {
        _damSettings = damSettings;
        _lockedToolsDialog = lockedToolsDialog;
        _lockedToolsHelper = lockedToolsHelper;
        _stateManager = stateManager;
    }

    public bool Export(Action exportAction, IEnumerable<IDAMImageModel> selectedModels)
    {
        var success = true;

        // With an empty selection this stays None, so the action runs directly.
        var toolType = GetStatesLockedToolsType(selectedModels);
        // AllLocked is checked against one saved setting, every other tool type against a second
        // one.
        var settingAlwaysApply = toolType.Equals(ToolType.AllLocked)
            ? _damSettings.AlwaysApplyWithoutProOnExport
            : _damSettings.AlwaysApplyWithoutProFeatureOnExport;
        if (_lockedToolsHelper.HasLockedTool(toolType) && !settingAlwaysApply)
        {
            // The dialog receives the action and its result becomes the return value, so false
            // means the dialog did not confirm.
            success = _lockedToolsDialog.Show(LockedToolsDialogType.Export, exportAction, toolType);
        }
        else
        {
            // Here the method always returns true, even when exportAction is null.
            exportAction?.Invoke();
        }

        return success;
    }

    private ToolType GetStatesLockedToolsType(IEnumerable<IDAMImageModel> selectedModels)
    {
        var toolType = ToolType.None;
        // Stops at the first image with a locked tool; if none has one, the type from the last
        // image is returned.
        foreach (var model in selectedModels)
        {
            StateSettings state = _stateManager.GetImageStateSettings(model);
            toolType = _lockedToolsHelper.GetStateLockedToolsType(state, false);
            if (_lockedToolsHelper.HasLockedTool(toolType))
            {
                break;
            }
        }

        return toolType;
    }
}
