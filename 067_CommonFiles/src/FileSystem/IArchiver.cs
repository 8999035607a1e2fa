namespace Common.Files.FileSystem
{
    /// <summary>
    /// Unpacks archives (template collections, overlay packs, containers).
    /// </summary>
    public interface IArchiver
    {
        /// <summary>
        /// Unpacks the archive into a new temporary folder, which is deleted when the result is
        /// disposed.
        /// </summary>
        IDisposableDirectoryInfo ExtractToTempDirectory(string archivePath);
    }
}
