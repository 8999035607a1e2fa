/*
 * Drives a three-button radio group for a dodge and burn mask. Each button switches the shared
 * brush settings to one brush mode and sends an analytics event labelled with the button's
 * untranslated text. SetCurrentBrushMode works the other way, checking whichever button matches a
 * mode chosen elsewhere. Turning the item off tells the brush settings they are being navigated
 * away from.
 */
using System.Collections.Generic;
using Common.Brush.ViewModels;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Helpers;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;

namespace Luminar.Filters.ViewModels.BaseEffects;

[FilterItemDisplay(Margin = FilterItemMargin.NoMargin)]
public class DodgeBurnMaskFilterItemViewModel : BaseTripleRadioButtonsViewModel
{
    /// <summary>
    /// Untranslated keys, translated once for the button captions and sent raw as analytics labels.
    /// </summary>
    private const string LightenText = "Lighten";
    private const string DarkenText = "Darken";
    private const string EraseText = "Erase";

    private bool _isEnabled;
    
    public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }

    public override bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            // Only a real change acts, so OnNavigateFrom runs once per switch to disabled, before
            // listeners hear of the change.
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

    public override string FirstButtonText { get; } = LightenText.Translate();

    public override string SecondButtonText { get; } = DarkenText.Translate();

    public override string ThirdButtonText { get; } = EraseText.Translate();

    public override bool HasThirdButton { get; } = true;

    public DodgeBurnMaskFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
    {
        BrushSettingsViewModel = brushSettingsViewModel;
    }

    protected override void FirstButtonCommandExecute()
    {
        BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Draw);
        Analytics.Send(AnalyticsEventsEnum.LayerModified, LightenText);
    }

    protected override void SecondButtonCommandExecute()
    {
        BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Erase);
        Analytics.Send(AnalyticsEventsEnum.LayerModified, DarkenText);
    }

    protected override void ThirdButtonCommandExecute()
    {
        BrushSettingsViewModel.SetBrushMode(BrushModeEnum.Remove);
        Analytics.Send(AnalyticsEventsEnum.LayerModified, EraseText);
    }

    /// <summary>
    /// Lighten maps to Draw, Darken to Erase and Erase to Remove; a mode outside these three leaves
    /// all buttons unchecked.
    /// </summary>
    public void SetCurrentBrushMode(BrushModeEnum selectedBrushMode)
    {
        FirstButtonChecked = selectedBrushMode == BrushModeEnum.Draw;
        SecondButtonChecked = selectedBrushMode == BrushModeEnum.Erase;
        ThirdButtonChecked = selectedBrushMode == BrushModeEnum.Remove;
    }
}
