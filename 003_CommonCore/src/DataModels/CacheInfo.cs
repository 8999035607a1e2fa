/*
 * Immutable pair linking a cache key to a resource name, both set only by the constructor.
 */
using System;

namespace Common.Core.DataModels
{
    public class CacheInfo
    {
        public CacheInfo(String key, String resourceName)
        {
            Key = key;
            ResourceName = resourceName;
        }

        public string Key { get; }
        public String ResourceName { get; }
    }
}
