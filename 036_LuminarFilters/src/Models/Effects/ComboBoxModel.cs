using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

/// <summary>
/// Effect chosen from a list: its value is the index of the chosen entry.
/// </summary>
public class ComboBoxModel : EffectModel
{
    public ComboBoxModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
