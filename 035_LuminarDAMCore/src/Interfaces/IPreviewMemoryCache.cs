using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Keeps image previews in memory, as their encoded bytes, by preview id and size.
    /// </summary>
    public interface IPreviewMemoryCache
    {
        bool ContainsInCache(string previewId, PreviewSizeEnum previewSize);

        /// <summary>
        /// Keeps the preview, replacing one kept before under the same id and size.
        /// </summary>
        void AddImageToCache(byte[] preview, string previewId, PreviewSizeEnum previewSize);

        /// <summary>
        /// The kept preview's bytes; null when none is kept.
        /// </summary>
        byte[] GetPreview(string previewId, PreviewSizeEnum previewSize);
    }
}
