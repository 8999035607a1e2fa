using Common.UI.ViewModels.BrushSettings;

namespace Common.HorizonControl.ViewModels
{
    /// <summary>
    /// The settings panel of the horizon mask: whether its mask is shown.
    /// </summary>
    public class HorizonSettingsViewModel : BaseBrushSettingsViewModel
    {
        public HorizonSettingsViewModel()
            : base(null)
        {
        }
    }
}
