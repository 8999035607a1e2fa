/*
 * Vignette filter model with masking turned off. Its item list starts with a place-center button,
 * built from this filter and the image operation manager, followed by a margin that separates the
 * button from the base items.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Filters.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar4.Filters.ViewModels.Buttons;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public class VignetteFilterModel : FilterModel
{
    private readonly IImageOperationManager _imageOperationManager;

    public override bool IsMaskingEnabled => false;

    public VignetteFilterModel(
        IFilterDTO filter, 
        IEffectsFactory effectsFactory, 
        IEditsManager editsManager, 
        IMaskManager maskManager, 
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IImageOperationManager imageOperationManager,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
    {
        _imageOperationManager = imageOperationManager;
    }

    public override List<IFilterItem> GetFilterItems()
    {
        var items = base.GetFilterItems();

        // Indexes 0 and 1 put the button first and the margin second, ahead of every base item.
        // Both are new instances on each call, so nothing is shared between item lists.
        items.Insert(0, new PlaceCenterViewModel(this, _imageOperationManager));
        items.Insert(1, new MarginItemViewModel(MarginItemsEnum.MarginBetweenGroups));

        return items;
    }
}
