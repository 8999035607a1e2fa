/*
 * Three-button radio group for a neon glow mask that maps Draw, Erase and Restore onto the shared
 * brush settings' Draw, Erase and Remove modes. It adds a refine-object mode switched through two
 * commands. Entering and leaving that mode flip IsRefineObjectActive and raise RefineObjectEntered
 * or RefineObjectExited so other code can react, and ExitRefineObject can also be called directly.
 * SetCurrentBrushMode mirrors a mode chosen elsewhere onto the buttons.
 */
using System;
using Common.Brush.ViewModels;
using Common.Localizer.Helpers;
using Common.UI.ViewModels.BrushSettings;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;
using Prism.Commands;
using Prism.Events;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class NewNeonGlowMaskFilterItemViewModel : BaseTripleRadioButtonsViewModel
{
    private bool _isRefineObjectActive;
    private DelegateCommand _enterRefineObjectCommand;
    private DelegateCommand _exitRefineObjectCommand;

    public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }

    public bool IsRefineObjectActive
    {
        get => _isRefineObjectActive;
        private set => SetProperty(ref _isRefineObjectActive, value);
    }

    /// <summary>
    /// Storage is left to the base class, and an extra change notification for this property is
    /// raised on every set, even when the value is unchanged.
    /// </summary>
    public override bool IsEnabled
    {
        get => base.IsEnabled;
        set
        {
            base.IsEnabled = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Expression-bodied, so each read translates the caption again.
    /// </summary>
    public override string FirstButtonText => "Draw".Translate();

    public override string SecondButtonText => "Erase".Translate();

    public override string ThirdButtonText => "Restore".Translate();

    public override bool HasThirdButton => true;

    public event Action RefineObjectEntered;
    public event Action RefineObjectExited;

    public DelegateCommand EnterRefineObjectCommand => _enterRefineObjectCommand ??= new DelegateCommand(EnterRefineObjectExecute);
    public DelegateCommand ExitRefineObjectCommand => _exitRefineObjectCommand ??= new DelegateCommand(ExitRefineObjectExecute);

    public NewNeonGlowMaskFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
    {
        BrushSettingsViewModel = brushSettingsViewModel;
    }

    public void SetCurrentBrushMode(BrushModeEnum selectedBrushMode)
    {
        FirstButtonChecked = selectedBrushMode == BrushModeEnum.Draw;
        SecondButtonChecked = selectedBrushMode == BrushModeEnum.Erase;
        ThirdButtonChecked = selectedBrushMode == BrushModeEnum.Remove;
    }

    /// <summary>
    /// Guarded, so RefineObjectExited fires only when refine mode was active and repeated exits are
    /// ignored.
    /// </summary>
    public void ExitRefineObject()
    {
        if (IsRefineObjectActive)
        {
            IsRefineObjectActive = false;
            RefineObjectExited?.Invoke();
        }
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
    /// Unlike exit, entering has no guard: it raises RefineObjectEntered even when refine mode is
    /// already active.
    /// </summary>
    private void EnterRefineObjectExecute()
    {
        IsRefineObjectActive = true;
        RefineObjectEntered?.Invoke();
    }

    private void ExitRefineObjectExecute()
    {
        ExitRefineObject();
    }
}
