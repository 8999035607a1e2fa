/*
 * Three-button radio group for a magic light mask. Add, Delete and Restore set the shared brush
 * settings to Draw, Erase and Remove modes, and SetCurrentBrushMode mirrors a mode chosen
 * elsewhere back onto the buttons. Disabling the item tells the brush settings they are being
 * left.
 */
using Common.Brush.ViewModels;
using Common.Localizer.Helpers;
using Common.UI.ViewModels.BrushSettings;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;

namespace Luminar.Filters.ViewModels.BaseEffects;

[FilterItemDisplay(Margin = FilterItemMargin.NoMarginPermanent)]
public class MagicLightMaskFilterItemViewModel : BaseTripleRadioButtonsViewModel
{
    private bool _isEnabled;

    public override bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            // Acts only on a real change; OnNavigateFrom runs on the switch to disabled, before
            // the change notification.
            if (_isEnabled != value)
            {
                _isEnabled = value;
                if (!_isEnabled)
                {
                    BrushSettingsViewModel.OnNavigateFrom();
                }

                RaisePropertyChanged();
            }
        }
    }

    public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }
    
    public override bool HasThirdButton => true;

    /// <summary>
    /// Captions are translated once, at construction.
    /// </summary>
    public override string FirstButtonText { get; } = "Add".Translate();

    public override string SecondButtonText { get; } = "Delete".Translate();

    public override string ThirdButtonText { get; } = "Restore".Translate();

    public MagicLightMaskFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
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
        BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Remove);
    }

    /// <summary>
    /// Exactly one button is checked for Draw, Erase or Remove; any other mode clears all three.
    /// </summary>
    public void SetCurrentBrushMode(BrushModeEnum selectedBrushMode)
    {
        FirstButtonChecked = selectedBrushMode == BrushModeEnum.Draw;
        SecondButtonChecked = selectedBrushMode == BrushModeEnum.Erase;
        ThirdButtonChecked = selectedBrushMode == BrushModeEnum.Remove;
    }
}
