using Common.RadialGradient.Models;
using Common.UI.ViewModels.BrushSettings;

namespace Common.RadialGradient.ViewModels
{
    /// <summary>
    /// The settings panel of the radial gradient mask.
    /// </summary>
    public class RadialSettingsViewModel : BaseBrushSettingsViewModel
    {
        private readonly RadialGradientModel _model;

        public RadialSettingsViewModel(RadialGradientModel model)
            : base(model)
        {
            _model = model;
        }

        /// <summary>
        /// The composer shows the gradient's mask while the panel's switch is on.
        /// </summary>
        public override void RedrawMask()
        {
            if (IsMaskVisible)
            {
                _model.StartReceiveMask();
            }
            else
            {
                _model.StopReceiveMask();
            }
        }
    }
}
