/*
 * Subclasses SliderViewModel without adding members; its constructor only forwards the effect
 * model to the base.
 */
using Common.Filters.Interfaces;

namespace Luminar.Filters.ViewModels.BaseEffects
{
    public class CloneAndStampSliderViewModel : SliderViewModel
    {
        public CloneAndStampSliderViewModel(ISliderEffectModel model) : base(model)
        {
        }
    }
}
