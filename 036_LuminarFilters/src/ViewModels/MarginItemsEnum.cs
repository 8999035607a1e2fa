namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// The vertical spaces between a filter panel's items; each value is the height in pixels.
    /// </summary>
    public enum MarginItemsEnum
    {
        Half = 4,
        Item = 6,
        Original = 8,
        HalfAndHalf = 10,
        SmallMargin = 10,
        Space12 = 12,
        Height12 = 12,
        Medium = 14,
        Double = 16,
        BaseInstrumentParameter = 16,
        ButtonBigMargin = 18,
        Space20 = 20,
        Height20 = 20,
        MarginBetweenGroups = 20,
        Heavy = 22,
        Around = 24,
        Separator = 24,
        IntensifyMagicLight = 24,
        BokehAmountParameter3 = 24,
        BokehBlurParamsPlusButton = 24,
        Space26 = 26,
        Height26 = 26,
        Ultra = 32
    }
}
