namespace Common.Enums.Analytics
{
    /// <summary>
    /// The label that goes with an analytics event: which tab, control or cause it came from.
    /// </summary>
    public enum AnalyticsEventLabel
    {
        AdjustmentsTab,
        AdjustmentsTabSelected,
        EffectsTab,
        MaskSelectionTabSelected,
        NeonStrength,
        NeonColor,
        NeonAdjust,
        LayerPropertiesBlend,
        LayerPropertiesProperties,
        AiAssistant,
        ClosedByUser
    }
}
