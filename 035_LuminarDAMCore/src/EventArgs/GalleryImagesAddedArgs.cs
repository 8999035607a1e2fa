/*
 * Describes images added to a gallery. It carries the container, the full image sequence, the
 * newly added images, an optional catalog node and a flag saying whether to navigate to the
 * gallery.
 */
namespace Luminar.DAM.Core.EventArgs;

using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

public class GalleryImagesAddedArgs
{
    public LuminarContainer LuminarContainer { get; }

    public ICatalogNodeModel CatalogNode { get; }

    public IEnumerable<IDAMImageModel> ImageModels { get; }

    public IEnumerable<IDAMImageModel> AddImages { get; }

    /// <summary>
    /// Settable after construction, so the navigation choice can be changed on the args object.
    /// </summary>
    public bool NeedNavigateToGallery { get; set; }

    /// <summary>
    /// Navigation defaults to off and the catalog node to null, so callers can pass only the
    /// container and the two image sequences.
    /// </summary>
    public GalleryImagesAddedArgs(LuminarContainer luminarContainer, IEnumerable<IDAMImageModel> imageModels, IEnumerable<IDAMImageModel> addImages, bool needNavigateToGallery = false, ICatalogNodeModel catalogNode = null)
    {
        ImageModels          = imageModels;
        AddImages            = addImages;
        CatalogNode          = catalogNode;
        LuminarContainer     = luminarContainer;
        NeedNavigateToGallery = needNavigateToGallery;
    }
}
