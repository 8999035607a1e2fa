namespace DBCoreWinWrapper
{
    /// <summary>
    /// A reference folder of the catalogue, under which images are imported.
    /// </summary>
    public class DBRefFolderWrapper
    {
        public long Id { get; set; }

        /// <summary>
        /// The id of the folder's own path.
        /// </summary>
        public long PathId { get; set; }

        /// <summary>
        /// Its place among the reference folders.
        /// </summary>
        public float Order { get; set; }
    }
}
