/*
 * A straightening slider that differs from its base only in how its value is displayed.
 */
using Common.Filters.Interfaces;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Instruments.ViewModels.Crop2
{
    /// <summary>
    /// Slider for straightening horizontal line in Crop2.
    /// </summary>
    public class StraightenSliderViewModel : SliderViewModel
    {
        /// <summary>
        /// Shows at most one decimal. A value that rounds to zero, such as -0.04, falls to the
        /// third section and shows as 0.
        /// </summary>
        private const string AngleFormat = "{0:0.#;-0.#;0}";

        public override string ValueFormatString => AngleFormat;

        public StraightenSliderViewModel(ISliderEffectModel model) : base(model)
        {
        }
    }
}
