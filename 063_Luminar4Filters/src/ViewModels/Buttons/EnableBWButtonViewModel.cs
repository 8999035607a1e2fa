/*
 * Drives a toggle that turns a black-and-white conversion effect on or off by writing a number
 * into an EffectModel: CheckButtonValue when on, 0 when off. Every path ends in
 * SetEnabled(double), which writes to the model only when the value actually differs and then
 * mirrors the model into IsChecked.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.NavigationHelpers;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar4.Filters.ViewModels.Buttons
{
    public class EnableBWButtonViewModel : CheckButtonViewModel
    {
        /// <summary>
        /// Value written to the effect while the toggle is on; turning it off in this class writes
        /// 0.
        /// </summary>
        private const double CheckButtonValue = 10;
        private readonly EffectModel _effectModel;

        public EnableBWButtonViewModel(EffectModel effectModel) : base(TranslatorExtension.Translate("Convert to B&W"))
        {
            _effectModel = effectModel;
            Reinit();
        }

        public void Reinit()
        {
            // Passing the model's own value means the tolerance check skips the write, so this
            // only resyncs IsChecked with the model.
            SetEnabled(_effectModel.Value);
        }

        public void SetEnabled(bool isEnabled)
        {
            var newValue = isEnabled ? CheckButtonValue : 0.0d;
            SetEnabled(newValue);
        }

        protected override void CheckCommandExecute()
        {
            // Flips state based on the model, not IsChecked: a value that ToBool reads as true
            // becomes 0, and anything else becomes CheckButtonValue.
            var newValue = _effectModel.Value.ToBool() ? 0.0d : CheckButtonValue;

            ExitBrushModeIfNeed(newValue);
            SetEnabled(newValue);
        }

        private void SetEnabled(double newValue)
        {
            if (_effectModel.Value.IsNotCloseTo(newValue, 1e-05))
            {
                _effectModel.UpdateValue(newValue);
            }
            IsChecked = _effectModel.Value.ToBool();
        }

        private static void ExitBrushModeIfNeed(double newValue)
        {
            if (!newValue.ToBool())
            {
                // Turning the effect off returns to the Filters module; the navigation is started
                // and not awaited.
                NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Filters);
            }
        }
    }
}
