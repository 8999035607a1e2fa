using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Stores, reads and prunes image previews on disk, keyed by path and preview id.
    /// </summary>
    public interface IPreviewDiskCacheManager
    {
        void AddImage(Stream imageStream, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority);
        void AddImage(BitmapFrame bitmap, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority);
        /// <summary>
        /// Clears every preview only when the secondary database holds no records.
        /// </summary>
        Task CleanAllPreviewsIfSecondaryDBIsEmpty();
        void CleanOldPreviews();
        /// <summary>
        /// Removes the previews of every image but those given.
        /// </summary>
        void CleanPreviewsOfRemovedImages(ICollection<string> imageGuids);
        Stream GetPreviewFromDiskCache(string path, string previewId);
        /// <summary>
        /// The preview file's bytes; null when there is none.
        /// </summary>
        Task<byte[]> GetPreviewFromDiskCacheAsync(string path, string previewId);
        /// <summary>
        /// Refreshes the stored date of a preview, which old-preview cleanup relies on.
        /// </summary>
        void UpdateDatePreviewInDB(string previewId);
    }
}
