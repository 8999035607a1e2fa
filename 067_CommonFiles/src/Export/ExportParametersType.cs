namespace Common.Files.Export
{
    /// <summary>
    /// Where an export's parameters come from: the export dialog (whose saved resize is restored
    /// for each image), the given parameters, a quick export at full JPEG quality, or a return to
    /// the host program after the filters.
    /// </summary>
    public enum ExportParametersType
    {
        ExportLuminar,
        Parameters,
        JPEG100,
        AfterFilterLab,
        JPEG80,
        TIFF16,
        TIFF8
    }
}
