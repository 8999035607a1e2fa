namespace Common.Core.Interfaces
{
    /// <summary>
    /// What an export needs to know about one image; the share dialogs take it beside the document.
    /// </summary>
    public interface IExportInformationProvider
    {
        string OriginalImagePath { get; }

        string ExportFileName { get; }

        int OriginalImageWidth { get; }

        int OriginalImageHeight { get; }

        IExportManager GetExportManager();
    }
}
