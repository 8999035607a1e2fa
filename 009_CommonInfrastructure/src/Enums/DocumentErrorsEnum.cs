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
        AddLayerError,

        /// <summary>
        /// A load that failed for a reason no other member names, and the no-error code under the
        /// document loaders' names.
        /// </summary>
        UNKNOWN_ERROR,
        NO_ERROR = NoError
    }
}
