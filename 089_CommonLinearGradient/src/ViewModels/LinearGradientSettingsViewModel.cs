using Common.UI.ViewModels.BrushSettings;

namespace Common.LinearGradient.ViewModels
{
    /// <summary>
    /// The settings panel of the linear gradient mask: whether its mask is shown.
    /// </summary>
    public class LinearGradientSettingsViewModel : BaseBrushSettingsViewModel
    {
        public LinearGradientSettingsViewModel()
            : base(null)
        {
        }
    }
}
