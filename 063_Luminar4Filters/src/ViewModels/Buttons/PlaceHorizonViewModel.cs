/*
 * Button view model for the horizon placement mode, tied to the PlaceHorison navigation target. It
 * translates the caller's text and passes no image operation manager. Starting to paint, or
 * calling StartMoveTexture directly, publishes a SkyReplacementFilterChanged event carrying the
 * filter model. Escape unchecks the button.
 */
using Common.Filters.Events;
using Common.Filters.Events.FiltersEvents;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;
using System.Windows.Input;

namespace Luminar4.Filters.ViewModels.Buttons
{
    public class PlaceHorizonViewModel : PaintButtonViewModel
    {
        public PlaceHorizonViewModel(FilterModel filterModel, string text)
            : base(filterModel, text.Translate(), NavigationToViewEnum.PlaceHorison, null) { }

        protected override void StartPaint()
        {
            StartMoveTexture();
        }

        protected override void OnEscapeKeyDownEvent(KeyEventArgs e)
        {
            Uncheck();
        }

        public void StartMoveTexture()
        {
            var parameters = new FilterChangedParameters(FilterModel);
            // The filter model is wrapped in the parameters so subscribers know which filter asked
            // to move its texture.
            EventAggregator.GetEvent<SkyReplacementFilterChanged>().Publish(parameters);
        }
    }
}
