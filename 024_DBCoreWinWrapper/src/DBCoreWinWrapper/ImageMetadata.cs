namespace DBCoreWinWrapper
{
    /// <summary>
    /// The metadata read from one image file for its import into the catalogue (the images of a folder tree node).
    /// </summary>
    public class ImageMetadata
    {
    }
}
