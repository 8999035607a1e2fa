/*
 * Dynamic color slider that always reports IsSelectionRangeEnabled as false, so it never offers a
 * selection range.
 */
using Common.Filters.Interfaces;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Filters.ViewModels.Sliders
{
    public class DependentColorSliderViewModel : DynamicColorSliderViewModel
    {
        public override bool IsSelectionRangeEnabled => false;

        public DependentColorSliderViewModel(ISliderEffectModel effect):base(effect)
        {
        }
    }
}
