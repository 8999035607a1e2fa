/*
 * Wraps a checkbox so that each value change is reported to analytics under an event chosen by its
 * creator, while the base checkbox still applies the value.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Filters.ViewModels.Buttons
{
    internal class FlipCheckboxViewModel : CheckboxViewModel
    {
        private readonly AnalyticsEventsEnum _analyticsEvent;
        private double? _lastValue;

        public FlipCheckboxViewModel(EffectModel model, AnalyticsEventsEnum analyticsEvent, LayerInfo? layerInfo = null) : base(model, layerInfo)
        {
            _analyticsEvent = analyticsEvent;
        }
 
        protected override void UpdateValueCommandExecute(double? update)
        {
            // An event is sent only for a value not within 1e-05 of the last reported one, so
            // repeated updates with the same value produce one event; _lastValue is updated only
            // when an event is sent.
            if (update.IsCloseTo(_lastValue, 1e-05) == false)
            {
                _lastValue = update;
                Analytics.Send(_analyticsEvent, null);
            }
            
            // Runs whether or not an event was sent, so applying the value does not depend on
            // analytics.
            base.UpdateValueCommandExecute(update);
        }
    }
}
