namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// The colour spaces an image is exported in.
    /// </summary>
    public enum ColorSpaces
    {
        sRGB
    }
}
