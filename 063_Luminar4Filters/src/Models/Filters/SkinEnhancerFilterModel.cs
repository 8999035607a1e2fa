/*
 * Skin enhancer filter whose availability depends on image content. ConditionalEnabledFilterModel
 * does the enabling, and this class only supplies the condition: layer detection on the current
 * image must report either body skin or faces.
 */
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public class SkinEnhancerFilterModel : ConditionalEnabledFilterModel
{
    private readonly IImageComposerStorage _composerStorage;

    public SkinEnhancerFilterModel(
        IFilterDTO filter,
        IEffectsFactory effectsFactory,
        IDispatcher dispatcher,
        IEditsManager editsManager,
        IMaskManager maskManager,
        IImageComposerStorage composerStorage,
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeaturesHelper)
        : base(filter, effectsFactory, composerStorage, dispatcher, editsManager, maskManager, 
            filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
        _composerStorage = composerStorage;
    }

    protected override bool GetEnabledCondition()
    {
        // The property pattern checks for null and binds layerDetection in one step, so a null
        // anywhere in the chain makes the whole expression false. Detected body skin alone or
        // detected faces alone is enough.
        return _composerStorage?.CurrentImageComposer?.LayerDetection is { } layerDetection &&
               (layerDetection.HasBodySkin() || layerDetection.HasFaces());
    }
}
