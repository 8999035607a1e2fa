namespace DBCoreWinWrapper
{
    /// <summary>
    /// A smart filter kept in the catalogue: its name, the identifier of the default filter it is
    /// and its shortcut.
    /// </summary>
    public class DBSmartFilterWrapper
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }

        public DBFavoriteAliasWrapper FavoriteAlias { get; set; }
    }
}
