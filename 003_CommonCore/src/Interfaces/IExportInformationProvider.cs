namespace Common.Core.Interfaces
{
    /// <summary>
    /// What an export needs to know about one image; the share dialogs take it beside the document.
    /// </summary>
    public interface IExportInformationProvider : System.IDisposable
    {
        /// <summary>
        /// The guid of the image in the catalogue; null for an image that is in none.
        /// </summary>
        string OriginalImageGuid { get; }

        /// <summary>
        /// The image's rating, written into the exported file.
        /// </summary>
        int Rating { get; }

        Common.Infrastructure.Models.FlipRotate.FlipRotateInfo FlipRotateInfo { get; }

        string OriginalImagePath { get; }

        string ExportFileName { get; }

        int OriginalImageWidth { get; }

        int OriginalImageHeight { get; }

        IExportManager GetExportManager();
    }
}
