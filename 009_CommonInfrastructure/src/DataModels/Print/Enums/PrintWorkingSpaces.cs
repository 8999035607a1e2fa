namespace Common.Infrastructure.DataModels.Print.Enums
{
    /// <summary>
    /// The working spaces a print can be converted to.
    /// </summary>
    public enum PrintWorkingSpaces
    {
        Default,
        sRGB,
        AdobeRgb,
        DisplayP3,
        ProPhotoRgb
    }
}
