using System.Collections.Generic;
using Common.Core.Interfaces.Brush;
using Common.UI.ViewModels.BrushSettings;
using MiplWrapper;
using Prism.Commands;

namespace Common.Brush.ViewModels
{
    /// <summary>
    /// The settings panel of the mask brush: the brush's mode, the preset chosen for each mode, and
    /// whether the tool's mask tab is the one open.
    /// </summary>
    public class PaintBrushSettingsViewModel : BaseBrushSettingsViewModel
    {
        private readonly IPaintBrushModel _brushModel;
        private readonly Dictionary<BrushModeEnum, BrushPresetViewModel> _modePresets = new Dictionary<BrushModeEnum, BrushPresetViewModel>();
        private bool _isMaskTab;
        private BrushPresetViewModel _selectedOption;

        public PaintBrushSettingsViewModel(IPaintBrushModel brushModel)
            : base(brushModel)
        {
            _brushModel = brushModel;
            _brushModel.BrushModeChanged += OnBrushModeChanged;
        }

        public bool IsMaskTab
        {
            get => _isMaskTab;
            set => SetProperty(ref _isMaskTab, value);
        }

        public BrushPresetViewModel SelectedOption
        {
            get => _selectedOption;
            private set => SetProperty(ref _selectedOption, value);
        }

        public bool IsAddMode => _brushModel.SelectedBrushMode == BrushModeEnum.Add;

        public bool IsSubtractMode => _brushModel.SelectedBrushMode == BrushModeEnum.Subtract;

        private DelegateCommand _addModeCommand;

        /// <summary>
        /// The mask brush tab's choice between adding to the mask and subtracting from it.
        /// </summary>
        public DelegateCommand AddModeCommand => _addModeCommand ??= new DelegateCommand(() => SetBrushMode(BrushModeEnum.Add));

        private DelegateCommand _subtractModeCommand;

        public DelegateCommand SubtractModeCommand => _subtractModeCommand ??= new DelegateCommand(() => SetBrushMode(BrushModeEnum.Subtract));

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            _brushModel.SetBrushMode(brushMode);
        }

        private void OnBrushModeChanged(BrushModeEnum brushMode, bool updateCursor)
        {
            RaisePropertyChanged(nameof(IsAddMode));
            RaisePropertyChanged(nameof(IsSubtractMode));
        }

        /// <summary>
        /// Shows the preset kept for the brush mode (the default one the first time).
        /// </summary>
        public void UpdateSelectedOption(BrushModeEnum brushMode)
        {
            if (!_modePresets.TryGetValue(brushMode, out var preset))
            {
                preset = GetDefaultSelectedOption();
                _modePresets[brushMode] = preset;
            }

            SelectedOption = preset;
        }

        public BrushPresetViewModel GetDefaultSelectedOption()
        {
            return new BrushPresetViewModel();
        }

        public void SetSelectedOption(BrushPresetViewModel option)
        {
            SelectedOption = option;
        }
    }
}
