namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// How the last image was given out, which the export with the previous parameters repeats.
    /// </summary>
    public enum ExportType
    {
        None,
        Save,
        Share,
        SaveImagesToDisk = Save
    }
}
