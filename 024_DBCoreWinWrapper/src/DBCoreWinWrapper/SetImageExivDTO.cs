namespace DBCoreWinWrapper
{
    /// <summary>
    /// The EXIF attributes to write for one image into the catalogue.
    /// </summary>
    public class SetImageExivDTO
    {
    }
}
