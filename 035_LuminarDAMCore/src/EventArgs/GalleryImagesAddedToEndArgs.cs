/*
 * Describes images appended to the end of a gallery: the container, the added images and an
 * optional catalog node. Unlike the general added-images args, it has no full image list and no
 * navigation flag.
 */
namespace Luminar.DAM.Core.EventArgs;

using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

public class GalleryImagesAddedToEndArgs
{
    public LuminarContainer LuminarContainer { get; }

    public ICatalogNodeModel CatalogNode { get; }

    public IEnumerable<IDAMImageModel> AddImages { get; }

    public GalleryImagesAddedToEndArgs(LuminarContainer luminarContainer, IEnumerable<IDAMImageModel> addImages, ICatalogNodeModel catalogNode = null)
    {
        AddImages            = addImages;
        CatalogNode          = catalogNode;
        LuminarContainer     = luminarContainer;
    }
}
