/*
 * Slider view model that only passes its model to SliderViewModel.
 */
using Common.Filters.Interfaces;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class RadiusSliderViewModel : SliderViewModel
{
    public RadiusSliderViewModel(ISliderEffectModel model)
        : base(model) { }
}
