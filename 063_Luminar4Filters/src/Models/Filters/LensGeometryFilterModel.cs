/*
 * Filter model for lens geometry with its menu hidden and masking turned off. Vignette sliders
 * keep the standard slider view model, and every other slider becomes a GridSliderViewModel. The
 * filter counts as changed when a mask exists, or when any effect outside four transform-related
 * parameters has a changed value.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Sliders;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters
{
    public class LensGeometryFilterModel : FilterModel
    {
        public LensGeometryFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory,
            IEditsManager editsManager, IMaskManager maskManager, IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
        }

        public override bool IsMenuVisible => false;

        public override bool IsMaskingEnabled => false;


        /// <summary>
        /// Parameters whose changes alone do not mark the filter as changed in IsFilterChanged.
        /// </summary>
        private static readonly HashSet<string> _ignoreEffectParams = new HashSet<string>
        {
            "AutoCameraTransformCorrectionOn",
            "Vertical",
            "Horizontal",
            "Aspect",
        };

        private static bool IsVignette(ISliderEffectModel sliderModel)
        {
            return sliderModel.ParamName == "Vignette" || sliderModel.ParamName == "Vignette Midpoint";
        }

        public override SliderViewModel CreateSliderViewModel(ISliderEffectModel slider, LayerInfo layerInfo)
        {
            // Only "Vignette" and "Vignette Midpoint" get the base slider; all other parameters
            // get the grid slider.
            return IsVignette(slider)
                ? base.CreateSliderViewModel(slider, layerInfo)
                : new GridSliderViewModel(slider, layerInfo);
        }

        public override bool IsFilterChanged()
        {
            // Effects are filtered by ParamName against the ignore set. With no mask and only
            // Vertical moved, nothing left has changed, so the result is false; moving Vignette
            // makes it true. When a mask exists, the result is true without checking any effect.
            if (!IsFilterMaskExist())
            {
                var changedEffects = Effects.Except(_ignoreEffectParams, x => x.ParamName);

                return changedEffects.Any(x => x.IsValueChanged);
            }

            return true;
        }
    }
}
