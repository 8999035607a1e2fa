using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

/// <summary>
/// Effect switched on and off by a check box.
/// </summary>
public class CheckBoxModel : EffectModel
{
    public CheckBoxModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
