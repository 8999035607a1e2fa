namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The mask tool a brush history step was made with.
    /// </summary>
    public enum MaskingType
    {
        Luminosity,
        ColorSelection,
        SmartObject
    }
}
