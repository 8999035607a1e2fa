/*
 * Mode buttons for painting a watercolor mask, drawing on the three-radio-button base: Draw, Erase
 * and Restore each set the matching brush mode on the shared brush settings view model.
 * SetCurrentBrushMode reflects an external mode back onto the buttons. Disabling the item tells
 * the brush settings it was navigated away from.
 */
using Common.Brush.ViewModels;
using Common.Localizer.Helpers;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;

namespace Luminar.Filters.ViewModels.BaseEffects
{
    public class WaterColorMaskFilterItemViewModel : BaseTripleRadioButtonsViewModel
    {
        private bool _isEnabled;

        public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }

        public override bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    // Only the transition to disabled notifies the brush settings, and it does so
                    // before bindings see the change. Enabling does nothing beyond raising the
                    // notification.
                    if(!_isEnabled)
                    {
                        BrushSettingsViewModel.OnNavigateFrom();
                    }
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// Labels are translated once when each instance is built, so a later language change does
        /// not update them.
        /// </summary>
        public override string FirstButtonText { get; } = "Draw".Translate();
        public override string SecondButtonText { get; } = "Erase".Translate();
        public override string ThirdButtonText { get; } = "Restore".Translate();
        public override bool HasThirdButton { get; } = true;

        public WaterColorMaskFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
        {
            BrushSettingsViewModel = brushSettingsViewModel;
        }

        protected override void FirstButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Draw);
        }

        protected override void SecondButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Erase);
        }

        protected override void ThirdButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Restore);
        }

        public void SetCurrentBrushMode(BrushModeEnum selectedBrushMode)
        {
            // Each flag is computed independently, so at most one button ends up checked, and a
            // mode other than these three leaves all three unchecked.
            FirstButtonChecked = selectedBrushMode == BrushModeEnum.Draw;
            SecondButtonChecked = selectedBrushMode == BrushModeEnum.Erase;
            ThirdButtonChecked = selectedBrushMode == BrushModeEnum.Restore;
        }
    }
}
