namespace DBCoreWinWrapper
{
    /// <summary>
    /// A folder path kept in the catalogue, beside the reference folder that holds it.
    /// </summary>
    public class DBPathWrapper
    {
        public long Id { get; set; }

        /// <summary>
        /// The folder's path within its volume.
        /// </summary>
        public OSPath Path { get; set; }
    }
}
