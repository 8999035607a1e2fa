/*
 * Offers a three-button choice among Focus, Defocus and Restore. Each button sets the brush mode
 * on the injected brush settings and sends a Tool analytics event. SetCurrentBrushMode pushes a
 * mode chosen elsewhere back into the check states. Disabling the item tells the brush settings it
 * has been navigated away from.
 */
using Common.Brush.ViewModels;
using Common.Infrastructure.Logics.Special;
using Common.UI.ViewModels.BrushSettings;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;
using Common.Localizer.Helpers;

namespace Luminar.Filters.ViewModels.BaseEffects
{
    [FilterItemDisplay(Margin = FilterItemMargin.NoMarginPermanent)]
    public class BokehMaskFilterItemViewModel : BaseTripleRadioButtonsViewModel
    {
        private bool _isEnabled;

        public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }

        /// <summary>
        /// Acts only on a real change. Disabling calls OnNavigateFrom before the notification is
        /// raised, and enabling adds no extra step.
        /// </summary>
        public override bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    if (!_isEnabled)
                    {
                        BrushSettingsViewModel.OnNavigateFrom();
                    }
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public override string FirstButtonText { get; } = TranslatorExtension.Translate("Focus");

        public override string SecondButtonText { get; } = TranslatorExtension.Translate("Defocus");

        public override string ThirdButtonText { get; } = TranslatorExtension.Translate("Restore");

        public override bool HasThirdButton { get; } = true;

        public BokehMaskFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
        {
            BrushSettingsViewModel = brushSettingsViewModel;
        }
        protected override void FirstButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Native);
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.Tool, "Focus");
        }

        protected override void SecondButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Defocus);
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.Tool, "Defocus");
        }

        protected override void ThirdButtonCommandExecute()
        {
            BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Restore);
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.Tool, "Restore");
        }

        /// <summary>
        /// Exactly one flag becomes true for any of the three modes; any other mode leaves all
        /// three unchecked.
        /// </summary>
        public void SetCurrentBrushMode(BrushModeEnum selectedBrushMode)
        {
            FirstButtonChecked = selectedBrushMode == BrushModeEnum.Native;
            SecondButtonChecked = selectedBrushMode == BrushModeEnum.Defocus;
            ThirdButtonChecked = selectedBrushMode == BrushModeEnum.Restore;
        }
    }
}
