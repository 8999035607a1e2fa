/*
 * Runs a RAW develop filter that shows a grid slider for the "Distortion" parameter. During RAW
 * validation it turns a set of color-related effects on or off, depending on whether the current
 * layer is a monochrome layer under a RAW edit; base validation then runs in every case.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Sliders;
using Prism.Events;

namespace Luminar.Filters.Models.Filters
{
    public class DevelopFilterModel: RAWFilterModel
    {
        private readonly IImageComposerStorage _composerStorage;

        public DevelopFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IDispatcher dispatcher, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, dispatcher, editsManager, maskManager, composerStorage, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _composerStorage = composerStorage;
        }

        public override SliderViewModel CreateSliderViewModel(Common.Filters.Interfaces.ISliderEffectModel slider, Common.Infrastructure.ImageProcessing.Layers.LayerInfo layerInfo)
        {
            // Only the exact, case-sensitive name "Distortion" gets a GridSliderViewModel; every
            // other slider uses the base view model.
            if (IsLensDistortion(slider))
            {
                return new GridSliderViewModel(slider, layerInfo);
            }

            return base.CreateSliderViewModel(slider, layerInfo);
        }

        private static bool IsLensDistortion(Common.Filters.Interfaces.ISliderEffectModel sliderModel)
        {
            return sliderModel.ParamName == "Distortion";
        }

        protected override void OnIsRawValidating()
        {
            // With no current layer, no enabled state is changed, but base validation still runs.
            var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            if (layer != null)
            {
                // False only when a RAW edit is active on a monochrome layer; true in every other
                // case.
                var isEnabled = !IsEditRaw() || !layer.IsMonochrome;
                // Each call names a parameter and the effect that owns it; an effect that is not
                // found yields null and is skipped.
                GetEffect("Temperature", "MIPLRawDevelopEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("Tint", "MIPLRawDevelopEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("Saturation", "MIPLSaturationEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("Vibrance", "MIPLVibranceEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("ChromaticAberrationOn", "MIPLLensCorrectionEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("DefringeOn", "MIPLLensCorrectionEffect")?.RaiseIsEnabledChanged(isEnabled);
                GetEffect("Color", "MIPLDenoiseLaplacianEffect")?.RaiseIsEnabledChanged(isEnabled);
            }

            base.OnIsRawValidating();
        }
    }
}
