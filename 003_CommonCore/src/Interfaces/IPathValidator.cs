namespace Common.Core.Interfaces
{
    /// <summary>
    /// Checks a path that a file is about to be written to, and gives the path to write to instead
    /// (the user may rename or overwrite an existing file, or give up).
    /// </summary>
    public interface IPathValidator
    {
        /// <summary>
        /// Whether the user may answer once for every file of a batch.
        /// </summary>
        bool CanApplyToAll { get; set; }

        /// <summary>
        /// False when the file must not be written; validPath is the path to write to otherwise.
        /// </summary>
        bool ValidatePath(string path, out string validPath, bool isPluginMode);

        /// <summary>
        /// Forgets an answer given for a whole batch.
        /// </summary>
        void ResetToDefault();
    }
}
