/*
 * Effect model with no members of its own; its constructor passes filter, effect data and brush
 * history manager to EffectModel.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public class AutoDevelopButtonModel : EffectModel
{
    public AutoDevelopButtonModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
