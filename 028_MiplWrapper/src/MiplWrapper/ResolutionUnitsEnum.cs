namespace MiplWrapper
{
    /// <summary>
    /// Units of an exported image's resolution: dots per inch or per centimetre.
    /// </summary>
    public enum ResolutionUnitsEnum
    {
        DPI,
        DPC,
    }
}
