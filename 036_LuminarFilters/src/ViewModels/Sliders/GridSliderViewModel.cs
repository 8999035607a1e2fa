/*
 * Slider whose ManipulationCommand takes a nullable bool and publishes it as a ShowGridLines event
 * on the app-wide event aggregator, so grid lines can be switched from the slider.
 */
using Common.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.ViewModels.BaseEffects;

using Prism.Commands;

using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;

using Common.Infrastructure.ImageProcessing;

using Common.Infrastructure.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Brush.ViewModels;
using Common.RadialGradient.ViewModels;
using Common.UI.ViewModels.BrushSettings;

namespace Luminar.Filters.ViewModels.Sliders
{
    public class GridSliderViewModel : SliderViewModel
    {
        protected DelegateCommand<bool?> _manipulationCommand;

        public GridSliderViewModel(ISliderEffectModel effect, LayerInfo layerInfo) : base(effect, layerInfo)
        {

        }

        #region Commands
        /// <summary>
        /// Created on first read and cached; the protected setter lets subclasses swap in another
        /// command and notifies bindings of the change.
        /// </summary>
        public virtual DelegateCommand<bool?> ManipulationCommand
        {
            get
            {
                if (_manipulationCommand == null)
                {
                    _manipulationCommand = new DelegateCommand<bool?>(ManipulationCommandExecute);
                }

                return _manipulationCommand;
            }
            protected set
            {
                _manipulationCommand = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Override methods

        protected virtual void ManipulationCommandExecute(bool? value)
        {
            // A null argument publishes nothing, so only an explicit true or false reaches
            // grid-line listeners.
            if (value.HasValue)
            {
                EventContainer.EventInstance.EventAggregator.GetEvent<ShowGridLines>().Publish(value.Value);                
            }
        }
        #endregion
    }
}
