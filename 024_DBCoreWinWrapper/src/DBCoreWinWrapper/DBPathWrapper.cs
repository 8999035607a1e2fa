namespace DBCoreWinWrapper
{
    /// <summary>
    /// A folder path kept in the catalogue, beside the reference folder that holds it.
    /// </summary>
    public class DBPathWrapper
    {
    }
}
