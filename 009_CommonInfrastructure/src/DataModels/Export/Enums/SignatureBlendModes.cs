namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// How a signature is blended with the image.
    /// </summary>
    public enum SignatureBlendModes
    {
        Normal,
        ColorDodge,
        Luminosity,
        Saturation,
        Color,
        Hue,
        Multiply,
        Overlay,
        Screen,
        ColorBurn,
        LinearBurn,
        HardLight,
        SoftLight,
        Subtraction,
        Difference,
        Exclusion
    }
}
