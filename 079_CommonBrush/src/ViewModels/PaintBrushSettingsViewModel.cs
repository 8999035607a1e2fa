using Common.Core.Interfaces.Brush;
using Common.UI.ViewModels.BrushSettings;
using MiplWrapper;

namespace Common.Brush.ViewModels
{
    /// <summary>
    /// The settings panel of the mask brush: the brush's mode, and whether the tool's mask tab is
    /// the one open.
    /// </summary>
    public class PaintBrushSettingsViewModel : BaseBrushSettingsViewModel
    {
        private readonly IPaintBrushModel _brushModel;
        private bool _isMaskTab;

        public PaintBrushSettingsViewModel(IPaintBrushModel brushModel)
            : base(brushModel)
        {
            _brushModel = brushModel;
        }

        public bool IsMaskTab
        {
            get => _isMaskTab;
            set => SetProperty(ref _isMaskTab, value);
        }

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            _brushModel.SetBrushMode(brushMode);
        }
    }
}
