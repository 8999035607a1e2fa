using System.Threading;
using Common.Infrastructure.Enums;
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
    }
}
