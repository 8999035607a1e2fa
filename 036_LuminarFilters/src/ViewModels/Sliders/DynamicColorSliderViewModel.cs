/*
 * Slider carrying a Color that listeners can follow. Assigning a different color raises the
 * property change through SetProperty and then ColorChanged with the new value. Assigning an equal
 * color raises neither.
 */
using System;
using System.Windows.Media;
using Common.Filters.Interfaces;

using Luminar.Filters.ViewModels.BaseEffects;
namespace Luminar.Filters.ViewModels.Sliders
{
    public class DynamicColorSliderViewModel : SliderViewModel
    {
        private Color _color;
        public Color Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    ColorChanged?.Invoke(_color);
                }
            }
        }

        public event Action<Color> ColorChanged;

        public DynamicColorSliderViewModel(ISliderEffectModel effect) : base(effect)
        {

        }
    }
}
