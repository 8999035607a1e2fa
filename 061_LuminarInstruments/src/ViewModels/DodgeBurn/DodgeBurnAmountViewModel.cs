/*
 * Holds the dodge-and-burn amount slider. The constructor subscribes to
 * DodgeBurnViewModel.OpacityModelUpdated. Each new opacity model replaces AmountSlider with a
 * fresh SliderViewModel, so AmountSlider stays null until the first event.
 */
using Common.Core.DataModels.Layers;
using Common.DodgeBurn.ViewModels;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Instruments.ViewModels.DodgeBurn
{
    public class DodgeBurnAmountViewModel : BaseFilterItem
    {
        public SliderViewModel AmountSlider
        {
            get
            {
                return _amountSlider;
            }
            set
            {
                SetProperty(ref _amountSlider, value);
            }
        }

        private SliderViewModel _amountSlider;

        public DodgeBurnAmountViewModel(DodgeBurnViewModel dodgeBurnViewModel)
        {
            dodgeBurnViewModel.OpacityModelUpdated += OnOpacityModelUpdated;
        }

        private void OnOpacityModelUpdated(OpacityModel model)
        {
            // SetProperty notifies bindings that the slider object was replaced.
            AmountSlider = new SliderViewModel(model, null);
        }
    }
}
