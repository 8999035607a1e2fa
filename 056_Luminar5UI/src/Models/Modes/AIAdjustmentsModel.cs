/*
 * Instrument model that adds nothing to its base. It passes the filter type and the three services
 * straight to the base constructor, so all behaviour except the edit id comes from
 * BaseInstrumentModel.
 */
using Common.Core.EditFactories;
using Common.Core.Models.Layers.Parameters;
using Common.Core.Models.Layers.Smart;
using Common.Core.Models.Layers.Smart.AI;
using Common.Core.Models.Masks;
using Common.Core.Models.Masks.MaskTools;
using Common.Core.Models.Masks.MaskTools.Brush;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Prism.Events;

namespace Luminar5.UI.Models.Modes;

public class AIAdjustmentsModel : Common.Core.Models.Instruments.BaseInstrumentModel
{
    public override string EditId
    {
        // Returns an empty string rather than an identifier tied to any edit.
        get { return string.Empty; }
    }

    public AIAdjustmentsModel(FilterType filterType, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider)
        : base(filterType, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
    {
    }
}
