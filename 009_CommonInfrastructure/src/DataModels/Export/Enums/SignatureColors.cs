namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// The colour of a text signature.
    /// </summary>
    public enum SignatureColors
    {
        White,
        Black
    }
}
