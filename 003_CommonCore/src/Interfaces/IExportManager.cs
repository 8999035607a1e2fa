namespace Common.Core.Interfaces
{
    /// <summary>
    /// Exports a document's image; the program hands a document one.
    /// </summary>
    public interface IExportManager
    {
    }
}
