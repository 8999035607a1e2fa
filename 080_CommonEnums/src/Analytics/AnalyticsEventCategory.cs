namespace Common.Enums.Analytics
{
    /// <summary>
    /// The area of the app an analytics event is filed under.
    /// </summary>
    public enum AnalyticsEventCategory
    {
        UserAll,
        Tools,
        Develop,
        History,
        Layer,
        Layers,
        OverlayLayers,
        AI,
        ReplaceSky,
        RelightAI,
        Harmonize,
        GenerativeErase,
        GenerativeBackground,
        GenerativeSwap,
        Web
    }
}
