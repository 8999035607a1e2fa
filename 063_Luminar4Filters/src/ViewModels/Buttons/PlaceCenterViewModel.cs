/*
 * Button view model for the subject-center mode, labelled with the translated "Choose Subject"
 * text and tied to the PlaceCenter navigation target. Starting to paint publishes a
 * PlaceCenterModeChanged event carrying the filter model. Escape unchecks the button.
 */
using Common.Core.Models.History;
using Common.Filters.Events;
using Common.Filters.Events.FiltersEvents;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;
using System.Windows.Input;

namespace Luminar4.Filters.ViewModels.Buttons
{
    /// <summary>
    /// VM для переключения режима кисти назначения центра-субъекта.
    /// </summary>
    public class PlaceCenterViewModel : PaintButtonViewModel
    {
        public PlaceCenterViewModel(FilterModel model, IImageOperationManager imageOperationManager)
            : base(model, "Choose Subject".Translate(), NavigationToViewEnum.PlaceCenter, imageOperationManager)
        {
        }

        protected override void StartPaint()
        {
            // The parameters wrap the owning filter model so subscribers can tell which filter the
            // mode change belongs to.
            var parameters = new FilterChangedParameters(FilterModel);
            EventAggregator.GetEvent<PlaceCenterModeChanged>().Publish(parameters);
        }

        protected override void OnEscapeKeyDownEvent(KeyEventArgs e)
        {
            Uncheck();
        }
    }
}
