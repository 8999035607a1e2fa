/*
 * Slim-people filter model that keeps all of FilterModel's behaviour except masking, which it
 * turns off by returning false from IsMaskingEnabled. The constructor only forwards its
 * dependencies to the base class.
 */
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces;
using Common.Filters.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Models;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public class SlimPeopleFilterModel : FilterModel
{
    public override bool IsMaskingEnabled => false;

    public SlimPeopleFilterModel(
        IFilterDTO filter,
        IEffectsFactory effectsFactory, 
        IEditsManager editsManager, 
        IMaskManager maskManager, 
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeaturesHelper)
        : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
    }
}
