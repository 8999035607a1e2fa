namespace Common.Core.DataModels
{
    /// <summary>
    /// How far the document's image has loaded.
    /// </summary>
    public enum ImageLoadState
    {
        Error
    }
}
