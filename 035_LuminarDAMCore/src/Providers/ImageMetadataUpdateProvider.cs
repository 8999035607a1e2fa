/*
 * Tracks which image and metadata-mode pairs are being updated, in a set guarded by one lock so
 * that adds and removes from different threads never overlap.
 */
using System.Collections.Generic;

namespace Luminar.DAM.Core.Providers
{
    public class ImageMetadataUpdateProvider
    {
        private HashSet<string> _imagesToUpdate;
        private object _lock = new object();

        public ImageMetadataUpdateProvider()
        {
            _imagesToUpdate = new HashSet<string>();
        }

        /// <summary>
        /// The key joins the id and the number as text, so "abc" with 1 becomes "abc1". The method
        /// returns false when that key is already tracked.
        /// </summary>
        public bool TryAddUpdatingImages(string imageId, int isFullMetadata)
        {
            lock (_lock)
                return _imagesToUpdate.Add($"{imageId}{isFullMetadata}");
        }
        /// <summary>
        /// Returns false when the key was not tracked.
        /// </summary>
        public bool RemoveUpdatedImage(string imageId, int isFullMetadata)
        {
            lock (_lock)
                return _imagesToUpdate.Remove($"{imageId}{isFullMetadata}");
        }
    }
}
