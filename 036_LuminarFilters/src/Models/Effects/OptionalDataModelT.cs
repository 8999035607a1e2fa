using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;

namespace Luminar.Filters.Models.Effects;

/// <summary>
/// Effect whose value is not a number (a texture path, a curve's points ...): the value is the
/// effect's optional data, stored through the filter with one history step, like a slider's.
/// </summary>
public class OptionalDataModel<T> : EffectModel
{
    /// <summary>
    /// Raised when the value is put back to its default.
    /// </summary>
    public event Action ValueRecreated;

    public OptionalDataModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }

    public new T Value => EffectData.OptionalData is T value ? value : default;

    public string OptionalDataInfo => EffectData.OptionalDataInfo as string;

    public void SetOptionalDataInfo(string optionalDataInfo)
    {
        EffectData.OptionalDataInfo = optionalDataInfo;
    }

    /// <summary>
    /// Shows the value on the image; nothing is stored.
    /// </summary>
    public void PreviewUpdateValue(T value)
    {
        Filter.PreviewSetOptionalData(EffectData, value);
    }

    public void UpdateValue(T value, bool saveToHistory = true, bool clearCache = false)
    {
        var oldValue = EffectData.OptionalData;
        EffectData.OptionalData = value;
        Filter.SetOptionalDataEffect(EffectData, oldValue, saveToHistory);

        RaiseValueChanged();
    }

    public override void Reset()
    {
        EffectData.OptionalData = EffectData.OptionalDataDefault;
        ValueRecreated?.Invoke();
        RaiseValueChanged();
    }

    public void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent)
    {
        (Filter as IAnalyticsSender)?.SendAnalyticsEvent(analyticsEvent, ParamName);
    }
}
