/*
 * Effect model with no members of its own; the constructor only forwards filter, effect data and
 * brush history manager to EffectModel.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public class TripleButtonModel : EffectModel
{
    public TripleButtonModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
