/*
 * Describes an update to a gallery's images: the container, the images, an update mode, an
 * optional catalog node and a settable navigation flag.
 */
namespace Luminar.DAM.Core.EventArgs;

using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

public class GalleryImagesUpdatedArgs
{
    public LuminarContainer LuminarContainer { get; }

    public ICatalogNodeModel CatalogNode { get; }

    public IEnumerable<IDAMImageModel> ChildImages { get; }

    public ImagesUpdateModeEnum UpdateMode { get; }

    public bool NeedNavigateToGallery { get; set; }

    public GalleryImagesUpdatedArgs(LuminarContainer luminarContainer, IEnumerable<IDAMImageModel> imageModels, ImagesUpdateModeEnum updateMode, bool needNavigateToGallery = false, ICatalogNodeModel catalogNode = null)
    {
        // The constructor's imageModels argument is exposed as ChildImages.
        ChildImages          = imageModels;
        UpdateMode           = updateMode;
        CatalogNode          = catalogNode;
        LuminarContainer     = luminarContainer;
        NeedNavigateToGallery = needNavigateToGallery;
    }

    /// <summary>
    /// Update is allowed when there is no catalog node or the node is not marked removed. For
    /// example, a null node gives true and a node with IsRemoved true gives false.
    /// </summary>
    public bool CanUpdate() => CatalogNode is not { IsRemoved: true };
}
