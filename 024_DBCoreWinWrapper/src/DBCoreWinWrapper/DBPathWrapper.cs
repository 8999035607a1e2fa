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

        /// <summary>
        /// The root of the drive or share that the path lies on.
        /// </summary>
        public string VolumeRoot { get; set; }

        /// <summary>
        /// The folder added to the catalogue that this path is, or lies in.
        /// </summary>
        public long RefFolderId { get; set; }
    }
}
