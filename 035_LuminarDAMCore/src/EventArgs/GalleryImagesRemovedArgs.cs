/*
 * Describes images removed from a gallery. It carries the container, a read-only collection of the
 * removed image models and an optional catalog node that defaults to null.
 */
namespace Luminar.DAM.Core.EventArgs;

using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

public class GalleryImagesRemovedArgs
{
    public LuminarContainer LuminarContainer { get; }

    public ICatalogNodeModel CatalogNode { get; }

    public IReadOnlyCollection<IDAMImageModel> ImageModels { get; }

    public GalleryImagesRemovedArgs(LuminarContainer luminarContainer, IReadOnlyCollection<IDAMImageModel> imageModels, ICatalogNodeModel catalogNode = null)
    {
        ImageModels = imageModels;
        CatalogNode  = catalogNode;
        LuminarContainer = luminarContainer;
    }
}
