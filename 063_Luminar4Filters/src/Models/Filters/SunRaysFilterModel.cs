/*
 * Sun rays filter model that puts a paint-sun-rays button and a group margin at the top of its
 * item list and watches incoming filter data for moves of the rays' center. SetDTO compares the X
 * and Y effect values with the last ones it saw. It publishes SunRaysCenterPointChanged through
 * the event aggregator only when either value differs. Deleting the filter unchecks the paint
 * button without recording history.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Filters.Events;
using Common.Filters.Events.FiltersEvents;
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

public class SunRaysFilterModel : FilterModel
{
    private readonly IImageOperationManager _imageOperationManager;

    private readonly IEventAggregator _eventAggregator;

    private readonly IInstrumentCollapser _collapser;

    private PaintSunRaysViewModel _button;

    /// <summary>
    /// _x and _y cache the last published center, and both start at 0.
    /// </summary>
    private double _x;

    private double _y;

    public SunRaysFilterModel(
        IFilterDTO filter, 
        IEffectsFactory effectsFactory,
        IEditsManager editsManager, 
        IMaskManager maskManager, 
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IImageOperationManager imageOperationManager,
        IDescriptionInfoProvider descriptionInfoProvider,
        IInstrumentCollapser collapser,
        IFreemiumFeatureHelper freemiumFeaturesHelper)
        : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
        _imageOperationManager = imageOperationManager;
        _eventAggregator = eventAggregator;
        _collapser = collapser;
    }
    public override void SetDTO(IFilterDTO filter)
    {
        base.SetDTO(filter);

        var x = filter.GetEffect("X").Value;
        var y = filter.GetEffect("Y").Value;
        // For example, starting from 0,0, a DTO with X=0.5 and Y=0 publishes once and caches
        // 0.5,0, and the same values again publish nothing. A first DTO exactly at 0,0 publishes
        // nothing.
        if (_x != x || _y != y)
        {
            var parameters = new FilterChangedParameters(this);
            _eventAggregator.GetEvent<SunRaysCenterPointChanged>().Publish(parameters);

            _x = x;
            _y = y;
        }

    }
    public override List<IFilterItem> GetFilterItems()
    {
        var items = base.GetFilterItems();

        // A new button is created on every call and replaces the reference that OnDeleted later
        // unchecks.
        _button = new PaintSunRaysViewModel(this, _imageOperationManager, _collapser);
        items.Insert(0, _button);
        items.Insert(1, new MarginItemViewModel(MarginItemsEnum.MarginBetweenGroups));
        
        return items;
    }

    public override void OnDeleted()
    {
        base.OnDeleted();

        // The null-conditional covers deletion before GetFilterItems has created a button.
        _button?.UncheckWithoutHistory();
    }
}
