namespace Common.Core.Enums
{
    /// <summary>
    /// Why files could not be imported or opened; NoError when they could.
    /// </summary>
    public enum ImportErrorType
    {
        NoError,
        NotSupported,
    }
}
