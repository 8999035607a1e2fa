using Common.RadialGradient.Models;
using Common.UI.ViewModels.BrushSettings;

namespace Common.RadialGradient.ViewModels
{
    /// <summary>
    /// The settings panel of the radial gradient mask.
    /// </summary>
    public class RadialSettingsViewModel : BaseBrushSettingsViewModel
    {
        public RadialSettingsViewModel(RadialGradientModel model)
            : base(model)
        {
        }
    }
}
