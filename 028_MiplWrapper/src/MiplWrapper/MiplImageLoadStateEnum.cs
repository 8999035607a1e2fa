namespace MiplWrapper
{
    /// <summary>
    /// How far the engine has loaded an image; the engine reports it as a number.
    /// </summary>
    public enum MiplImageLoadStateEnum
    {
        NotLoaded,
        Loaded,
    }
}
