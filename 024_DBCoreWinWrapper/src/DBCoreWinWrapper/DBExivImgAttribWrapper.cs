namespace DBCoreWinWrapper
{
    /// <summary>
    /// The camera and shot attributes read from an image's metadata and kept with it in the catalogue.
    /// </summary>
    public class DBExivImgAttribWrapper
    {
    }
}
