namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// The unit an exported image's resolution is given in.
    /// </summary>
    public enum ResolutionUnits
    {
        PixelsPerInch,
        PixelsPerCentimeter
    }
}
