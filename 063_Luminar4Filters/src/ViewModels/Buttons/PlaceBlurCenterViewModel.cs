/*
 * Button for placing the blur center, whose mode follows the filter's BlurType effect. A value of
 * 2 selects the blur-center view and publishes PlaceBlurCenterModeChanged. Any other value, or a
 * missing effect, selects the tilt-shift view and publishes TiltShiftModeChanged. On check, the
 * view type is chosen before the base check runs, and starting paint publishes the matching event
 * with the filter model.
 */
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CommonEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;
using System.Windows.Input;

namespace Luminar4.Filters.ViewModels.Buttons
{
    public class PlaceBlurCenterViewModel : PaintButtonViewModel
    {
        private readonly EffectModel _blurType;

        public PlaceBlurCenterViewModel(FilterModel model, IImageOperationManager imageOperationManager)
            : base(model, TranslatorExtension.Translate("Place Blur Center"), NavigationToViewEnum.BlurCenter, imageOperationManager)
        {
            // Null if the filter has no BlurType effect; every use below goes through ?. and then
            // falls into the tilt-shift case.
            _blurType = model.GetEffect("BlurType");
        }

        protected override void CheckCommandExecute()
        {
            var navToView = GetNavigationMode();
            // The view type is set first so it is already in place when the base check runs.
            SetPaintViewType(navToView);
            base.CheckCommandExecute();
        }

        public void CheckAndNavigateToMode()
        {
            // Starts CheckAsync without waiting for it.
            CheckAsync().DontAwait();
        }

        protected override void StartPaint()
        {
            var eventParameters = new Common.Filters.Events.FilterChangedParameters(FilterModel);

            if (_blurType?.Value == 2)
            {
                EventAggregator.GetEvent<Common.Filters.Events.FiltersEvents.PlaceBlurCenterModeChanged>().Publish(eventParameters);
            }
            else
            {
                EventAggregator.GetEvent<Common.Filters.Events.FiltersEvents.TiltShiftModeChanged>().Publish(eventParameters);
            }
        }

        protected override void OnEscapeKeyDownEvent(KeyEventArgs e)
        {
            Uncheck();
        }

        protected override NavigationToViewEnum GetNavigationMode()
        {
            // Mirrors the test in StartPaint, so the navigation target and the published event
            // always agree for the same BlurType value.
            return _blurType?.Value != 2
                ? NavigationToViewEnum.TiltShift
                : NavigationToViewEnum.BlurCenter;
        }

        protected override bool IsCurrentPaintMode()
        {
            // Accepts both views because GetNavigationMode can pick either one.
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.BlurCenter) || 
                NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.TiltShift);
        }

        public void UncheckWithoutHistory()
        {
            UncheckAsync().DontAwait();
        }
    }
}
