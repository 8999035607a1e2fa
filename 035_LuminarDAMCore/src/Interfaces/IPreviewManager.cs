using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Images;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Makes and keeps the catalogue images' previews.
    /// </summary>
    public interface IPreviewManager
    {
        /// <summary>
        /// The preview size the gallery shows now.
        /// </summary>
        PreviewSizeEnum GetNeededPreviewSize();

        /// <summary>
        /// Queues the making of an image's preview.
        /// </summary>
        void EnqueueUpdatePreview(ImageGetPreviewParameters parameters, CancellationToken token, SubPriorityEnum priority);

        /// <summary>
        /// Removes the kept previews of images the catalogue no longer holds.
        /// </summary>
        void CleanDiskCache(IDBManager dbManager);

        /// <summary>
        /// The largest cached preview of the image up to the size asked for; null when none is
        /// cached.
        /// </summary>
        ImagePreviewDataModel TryGetEqualOrLesserPreviewFromCache(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// The image's preview of that size, or of the largest smaller size, from the memory cache;
        /// null when none is cached there.
        /// </summary>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize);

        /// <summary>
        /// As GetEqualOrLesserPreviewFromMemoryCacheAsync, from the disk cache.
        /// </summary>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize);

        /// <summary>
        /// Whether the image's preview of that size and its current state is in the memory cache.
        /// </summary>
        bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// As IsPreviewInMemoryCache, in the disk cache.
        /// </summary>
        bool IsPreviewInDiskCache(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// The preview of the selected image as it was before any edit, at the size asked for.
        /// </summary>
        Task<IImagePreviewDataModel> GetOriginalPreviewAsync(PreviewSizeEnum previewSize, CancellationToken cancellationToken);

        /// <summary>
        /// Queues the conversion of a preview into the monitor's colours; the converted one is
        /// handed to the callback.
        /// </summary>
        void EnqueueUpdateColorContext(IPreviewImage preview, Action<IPreviewImage> updated);

        /// <summary>
        /// The image's preview as base64 JPEG text; empty when there is no image or preview.
        /// </summary>
        Task<string> GetImageBase64FromPreviewAsync(IDAMImageModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// The image's preview of that size, from the cache or made anew (with its thumbnail when
        /// asked, the image's size updated from it when asked); null when there is none.
        /// </summary>
        Task<IImagePreviewDataModel> GetPreviewAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken,
            bool isThumbnailRequired = true, bool updateImageSize = true);

        /// <summary>
        /// The image's preview of that size as base64 JPEG text, of its current state or, asked
        /// for, of the original; null when there is none.
        /// </summary>
        Task<string> GetBase64PreviewAsync(PreviewSizeEnum previewSize, IDAMImageModel model, bool isOriginal = false,
            CancellationToken cancellationToken = default);
    }
}
