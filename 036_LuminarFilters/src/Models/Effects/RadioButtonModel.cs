/*
 * Raises StartUpdateValue on every UpdateValue call, before the base EffectModel update runs. It
 * then passes the value and both flags through as given.
 */
using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public class RadioButtonModel : EffectModel
{
    public event Action StartUpdateValue;

    public RadioButtonModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }

    public override void UpdateValue(double value, bool saveToHistory = true, bool clearCache = false)
    {
        StartUpdateValue?.Invoke();
        base.UpdateValue(value, saveToHistory, clearCache);
    }
}
