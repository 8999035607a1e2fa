/*
 * Twilight enhancer filter whose availability depends on image content.
 * ConditionalEnabledFilterModel receives the same composer storage and handles the enabling
 * itself. This class only supplies the condition through GetEnabledCondition, which checks whether
 * layer detection on the current image found sky.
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

public class TwilightEnhancerFilterModel : ConditionalEnabledFilterModel
{
    private readonly IImageComposerStorage _composerStorage;

    public TwilightEnhancerFilterModel(
        IFilterDTO filter,
        IEffectsFactory effectsFactory,
        IDispatcher dispatcher,
        IEditsManager editsManager,
        IMaskManager maskManager,
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IImageComposerStorage composerStorage,
        IFreemiumFeatureHelper freemiumFeaturesHelper)
        : base(filter, effectsFactory, composerStorage, dispatcher, editsManager, maskManager, 
            filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
        _composerStorage = composerStorage;
    }

    protected override bool GetEnabledCondition()
    {
        // A null storage, composer or layer detection makes the chain yield null, and the ?? turns
        // that into false, so no detection result counts as no sky.
        return _composerStorage?.CurrentImageComposer?.LayerDetection?.HasSky() ?? false;
    }
}
