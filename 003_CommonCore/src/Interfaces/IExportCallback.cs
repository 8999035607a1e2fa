namespace Common.Core.Interfaces
{
    /// <summary>
    /// Told when an export of a file starts and when it ends; the caller of an export hands it in.
    /// </summary>
    public interface IExportCallback
    {
        void OnExportStarted(string filePath);

        void OnExportFinished(string filePath);
    }
}
