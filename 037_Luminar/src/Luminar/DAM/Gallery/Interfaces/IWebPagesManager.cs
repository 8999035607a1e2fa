/*
 * Declares the window-opening operations for creating, previewing and adding images to web pages,
 * each keyed by an album id.
 */
using Luminar.DAM.Core.Models;
using System.Collections.Generic;

namespace Luminar.DAM.Gallery.Interfaces;

public interface IWebPagesManager
{
    void ShowNewWebPageInfoWindow(string albumId, List<IDAMImageModel> selectedImages, string name = "");
    void ShowPreviewWebPageWindow(string albumId);
    void ShowUploadingToExistingWebPageWindow(string albumId, List<IDAMImageModel> images);
}
