/*
 * A paint-style button labelled with the translated "Choose Subject" text and tied to the
 * FaceBeautyWhiteAndTeethPaintTool view. Starting paint publishes PlaceCenterModeChanged with this
 * button's filter model.
 */
using Common.Filters.Events;
using Common.Filters.Interfaces;
using Common.Filters.Events.FiltersEvents;
using Common.Localizer;
using Common.Localizer.Helpers;

using Common.Infrastructure.Enums;

using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar4.Filters.Models.Effects
{
    public class PlaceCenterViewModel : PaintButtonViewModel
    {
        public PlaceCenterViewModel(FilterModel model) 
            : base(model, TranslatorExtension.Translate("Choose Subject"), 
                NavigationToViewEnum.FaceBeautyWhiteAndTeethPaintTool)
        {
        }

        protected override void StartPaint()
        {
            var parameters = new FilterChangedParameters(FilterModel);
            EventAggregator.GetEvent<PlaceCenterModeChanged>().Publish(parameters);
        }

        /// <summary>
        /// Escape leaves the mode through Uncheck and publishes nothing itself.
        /// </summary>
        protected override void OnEscapeKeyDownEvent(System.Windows.Input.KeyEventArgs e)
        {
            Uncheck();
        }
    }
}
