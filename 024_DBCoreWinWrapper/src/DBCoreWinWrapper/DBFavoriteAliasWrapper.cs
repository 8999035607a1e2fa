namespace DBCoreWinWrapper
{
    /// <summary>
    /// A node's place among the shortcuts: its order and whether it is shown there.
    /// </summary>
    public class DBFavoriteAliasWrapper
    {
        public long Id { get; set; }

        public float Order { get; set; }

        public bool IsFavorite { get; set; }
    }
}
