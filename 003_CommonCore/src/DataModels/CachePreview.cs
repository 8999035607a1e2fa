/*
 * Mutable record tying a filter id to its cache, key and preview file names.
 */
using System;

namespace Common.Core.DataModels
{
    public class CachePreview
    {
        public UInt32 FilterID { get; set; }
        public String CacheFileName { get; set; }
        public String KeyFileName { get; set; }
        public String FilePreviewName { get; set; }
    }
}
