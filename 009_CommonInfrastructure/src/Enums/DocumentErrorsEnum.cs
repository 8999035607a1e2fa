namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Why opening, parsing or restoring a document or one of its history steps failed.
    /// </summary>
    public enum DocumentErrorsEnum
    {
        NoError = 0,
        None = NoError,
        ErrorPath,
        ParseError,
        OpenHistoryStep,
        OpenRawIsDisabled,
        AddLayerError
    }
}
