/*
 * Creates image composers for catalog images, and IsImageLoaded checks whether an image is already
 * loaded. The general path takes a cancellation token and an isForce flag that defaults to false,
 * while the gallery path takes neither.
 */
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IImageComposerCreator
    {
        bool IsImageLoaded(IDAMImageModel imageModel);

        /// <summary>
        /// Both creation paths need the catalog paths provider and the cache manager.
        /// </summary>
        IImageComposer CreateImageComposer(IDAMImageModel imageModel,
                                           IDAMCatalogPathsProvider catalogPathsProvider,
                                           ICacheManager cacheManager,
                                           CancellationToken cancelToken,
                                           bool isForce = false);

        IImageComposer CreateComposerForGalleryImage(IDAMImageModel imageModel,
                                                     IDAMCatalogPathsProvider catalogPathsProvider,
                                                     ICacheManager cacheManager);
    }
}
