using System.Collections.Concurrent;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// Keeps image previews in memory, as their encoded bytes, by preview id and size. The previews
    /// are read and written from several threads.
    /// </summary>
    public class PreviewMemoryCache : IPreviewMemoryCache
    {
        private readonly ConcurrentDictionary<(string PreviewId, PreviewSizeEnum PreviewSize), byte[]> _previews =
            new ConcurrentDictionary<(string, PreviewSizeEnum), byte[]>();

        public bool ContainsInCache(string previewId, PreviewSizeEnum previewSize)
        {
            return previewId != null && _previews.ContainsKey((previewId, previewSize));
        }

        public void AddImageToCache(byte[] preview, string previewId, PreviewSizeEnum previewSize)
        {
            if (preview == null || previewId == null)
                return;

            _previews[(previewId, previewSize)] = preview;
        }

        public byte[] GetPreview(string previewId, PreviewSizeEnum previewSize)
        {
            return previewId != null && _previews.TryGetValue((previewId, previewSize), out var preview) ? preview : null;
        }
    }
}
