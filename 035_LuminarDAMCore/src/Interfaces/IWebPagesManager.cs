/*
 * Opens windows for a web page album: creating one from selected images with an optional name,
 * previewing it, or uploading more images to it.
 */
using Luminar.DAM.Core.Models;
using System.Collections.Generic;


namespace Luminar.DAM.Core.Interfaces
{
    public interface IWebPagesManager
    {
        void ShowNewWebPageInfoWindow(string albumId, List<IDAMImageModel> selectedImages, string name = "");
        void ShowPreviewWebPageWindow(string albumId);
        void ShowUploadingToExistingWebPageWindow(string albumId, List<IDAMImageModel> images);
    }
}
