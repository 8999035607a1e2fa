using System.IO.Abstractions;
using Common.Core.Containers.Models;
using Common.Core.Managers;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The cache of the documents of the catalogue's images: the history steps, masks and
    /// resources of an image opened, in the program's cache folder.
    /// </summary>
    public class DAMCacheManager : CacheManager
    {
        public DAMCacheManager(IDAMPathsProvider pathsProvider, IDAMCatalogPathsProvider catalogPathsProvider, FiltersPreviewCollection filtersPreview,
            IFileSystem fileSystemApi, IImageComposerStorage imageComposerStorage)
            : base(pathsProvider)
        {
        }
    }
}
