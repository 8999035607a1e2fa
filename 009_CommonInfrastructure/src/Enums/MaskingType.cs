namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The mask tool a brush history step was made with, and the masking panel's tabs.
    /// </summary>
    public enum MaskingType
    {
        Luminosity,
        ColorSelection,
        SmartObject,
        Paint,
        Radial,
        LinearGradient,
        AiMask,
        AiSmartSelection,
        All,
        BackgroundRemoval,
        PortraitBackground,
        SkyReplacement
    }
}
