namespace DBCoreWinWrapper
{
    /// <summary>
    /// A reference folder of the catalogue, under which images are imported.
    /// </summary>
    public class DBRefFolderWrapper
    {
    }
}
