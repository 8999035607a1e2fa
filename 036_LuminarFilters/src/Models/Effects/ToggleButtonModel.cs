using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

/// <summary>
/// Effect switched on and off by a toggle button.
/// </summary>
public class ToggleButtonModel : EffectModel
{
    public ToggleButtonModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
