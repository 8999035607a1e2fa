/*
 * Upright-correction checkbox that applies a value and logs an analytics event only when the value
 * really changes.
 */
using Common.Core.DataModels.Layers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Instruments.ViewModels.Crop {
    public class UprightCheckBoxViewModel : CheckboxViewModel {
        public UprightCheckBoxViewModel(EffectModel model)
            : base(model, null)
        { }

        protected override void UpdateValueCommandExecute(double? update) {
            // IsNotCloseTo ignores updates near the current Value, so repeating a value neither
            // re-applies nor logs it.
            if (update.Value.IsNotCloseTo(Value)) {
                base.UpdateValueCommandExecute(update);
                Analytics.Send(AnalyticsEventsEnum.Instrument_Other_LensCorrectionUprightButton);
            }
        }
    }
}
