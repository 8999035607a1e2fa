namespace Common.Update.Interfaces
{
    /// <summary>
    /// Compares versions with the running application's.
    /// </summary>
    public interface IVersionHelper
    {
        /// <summary>
        /// True when the given version is newer than the running application.
        /// </summary>
        bool IsVersionActual(string actualVersion);

        string GetApplicationVersion();
    }
}
