/*
 * Settings view model for color selection that passes the color selection model to the shared
 * brush settings base.
 */
using Common.ColorSelection.Models;
using Common.UI.ViewModels.BrushSettings;

namespace Common.ColorSelection.ViewModels;

public class ColorSelectionSettingsViewModel : BaseBrushSettingsViewModel
{
    public ColorSelectionSettingsViewModel(IColorSelectionModel model) : base(model)
    {
    }
}
