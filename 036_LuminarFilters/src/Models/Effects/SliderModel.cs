using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

/// <summary>
/// Effect shown as a slider: its range, default, value and display format.
/// </summary>
public class SliderModel : EffectModel, ISliderEffectModel
{
    public SliderModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
