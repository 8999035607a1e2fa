namespace DBCoreWinWrapper
{
    /// <summary>
    /// A catalogue node's shortcut entry (its place and visibility among the shortcuts) kept in the
    /// catalogue.
    /// </summary>
    public class DBFavoriteAliasWrapper
    {
    }
}
