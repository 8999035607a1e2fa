/*
 * View model that holds a paint brush settings object and exposes a bindable IsShowed flag, which
 * SetIsVisible sets directly.
 */
using Common.Brush.ViewModels;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class BrushSettingsFilterItemViewModel : BaseFilterItem
{
    private bool _isShowed;
    
    public PaintBrushSettingsViewModel BrushSettingsViewModel { get; }

    public bool IsShowed
    {
        get => _isShowed;
        set => SetProperty(ref _isShowed, value);
    }
    
    public BrushSettingsFilterItemViewModel(PaintBrushSettingsViewModel brushSettingsViewModel)
    {
        BrushSettingsViewModel = brushSettingsViewModel;
    }
    
    /// <summary>
    /// Visibility requests are stored only in IsShowed, so anything bound to IsShowed follows them.
    /// </summary>
    public override void SetIsVisible(bool isVisible)
    {
        IsShowed = isVisible;
    }
}
