/*
 * Declares an image document contract that extends IImageDocument with a string identifier, a
 * settable cache manager, a clean-up step and two asynchronous image-loading operations.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Luminar.Core.Documents
{
    public interface ILuminarImageDocument : IImageDocument
    {
        string Guid { get; }
        /// <summary>
        /// The new modifier hides the base interface's CacheManager, so callers typed as this
        /// interface get a setter too.
        /// </summary>
        new ICacheManager CacheManager { get; set; }
        bool IsDocumentCleaned { get; }
        void PrepareDocumentClean();
        Task LoadImageFromDocumentAsync(IRenderManager renderManager, CancellationToken cancellationToken, IMiplImage image, ImageInfo imageInfo, FileInfo documentInfo);
        Task LoadImageAsync(IRenderManager renderManager, CancellationToken token, IMiplImage image, ImageInfo imageInfo, FileInfo imageInfoFileInfo);
    }
}
