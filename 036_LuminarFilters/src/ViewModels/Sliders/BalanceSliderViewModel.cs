/*
 * Slider with a caption for its left end, translated once in the constructor, so the stored text
 * stays fixed afterwards.
 */
using Common.Filters.Interfaces;
using Luminar.Filters.ViewModels.BaseEffects;
using Common.Localizer.Helpers;

namespace Luminar.Filters.ViewModels.Sliders
{
    public class BalanceSliderViewModel : SliderViewModel
    {
        public string LeftCaption { get; }

        public BalanceSliderViewModel(ISliderEffectModel effect, string leftCaption) : base(effect)
        {
            LeftCaption = leftCaption.Translate();
        }
    }
}
