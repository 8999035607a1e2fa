namespace MiplWrapper
{
    /// <summary>
    /// The engine's methods of filling in what the erase tool removes.
    /// </summary>
    public enum ImageInpaintMethodEnum
    {
        ImageInpaintMethodCrop,
        Nine,
        Sorcerer
    }
}
