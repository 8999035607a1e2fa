/*
 * View model for the luminosity brush settings; it passes the luminosity model to the shared base
 * class and adds nothing else.
 */
using Common.Luminosity.Models;
using Common.UI.ViewModels.BrushSettings;

namespace Common.Luminosity.ViewModels
{
    /// <summary>
    /// Luminosity settings view model
    /// </summary>
    public class LuminositySettingsViewModel : BaseBrushSettingsViewModel
    {
        public LuminositySettingsViewModel(ILuminosityModel model)
            : base(model)
        {
        }
    }
}
