/*
 * Keeps an in-memory list of key-to-resource-name pairs and turns resource names into file paths
 * inside one resource folder. Lookups take the first matching entry and report a miss as an empty
 * string rather than null. Path builders keep only the file-name part, so every result lies
 * directly in PathToResources. An unregistered name or key yields a path only if that file already
 * exists on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common.Core.DataModels;

namespace Common.Core.Storages
{
    public class CachedResourcesCollection
    {
        /// <summary>
        /// Entries keep the order they were added in, and every lookup scans them linearly.
        /// </summary>
        private readonly List<CacheInfo> _cachedResourcesNames;

        public string PathToResources { get; }

        public CachedResourcesCollection(string pathToResources)
        {
            PathToResources = pathToResources;
            _cachedResourcesNames = new List<CacheInfo>();
        }

        public IReadOnlyCollection<CacheInfo> GetList()
        {
            return _cachedResourcesNames.AsReadOnly();
        }

        public string GetResourceNameByKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            var info = _cachedResourcesNames?.FirstOrDefault(x => x.Key == key);
            return info == null ? string.Empty : info.ResourceName;
        }

        public string GetKeyByResourceName(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return string.Empty;
            }

            var info = _cachedResourcesNames?.FirstOrDefault(x => x.ResourceName == resourceName);
            return info == null ? string.Empty : info.Key;
        }

        /// <summary>
        /// A key that already maps to a non-empty resource name is refused with false, and the
        /// existing pair stays unchanged.
        /// </summary>
        public bool AddResource(string key, string resourceName)
        {
            if (!string.IsNullOrEmpty(GetResourceNameByKey(key)))
            {
                return false;
            }

            _cachedResourcesNames.Add(new CacheInfo(key, resourceName));
            return true;
        }

        /// <summary>
        /// A registered name gets its path without a disk check, while an unregistered one goes
        /// through the existence check in TryGetFullPathForAbsentInCollectionFile.
        /// </summary>
        public string GetFullPathToResource(string resourceName)
        {
            string result = string.Empty;
            var info = _cachedResourcesNames?.FirstOrDefault(x => x.ResourceName == resourceName);
            if (info == null)
            {
                result = TryGetFullPathForAbsentInCollectionFile(resourceName);
            }
            else
            {
                result = GetFullPath(info.ResourceName);
            }

            return result;
        }

        public string GetFullPathToResourceByKey(string key)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            
            var info = _cachedResourcesNames?.FirstOrDefault(x => x.Key == key);
            if (info == null)
            {
                // An unknown key is itself treated as a file name, so it resolves only if such a
                // file exists in the folder.
                result = TryGetFullPathForAbsentInCollectionFile(key);
            }
            else
            {
                result = GetFullPathToResource(info.ResourceName);
            }

            return result;
        }

        /// <summary>
        /// Directory parts are dropped: with PathToResources "cache" and name "sub/img.png", the
        /// result is "cache/img.png".
        /// </summary>
        public string GetFullPath(string resourceName)
        {
            return Path.Combine(PathToResources, Path.GetFileName(resourceName));
        }

        /// <summary>
        /// The extension is appended verbatim after a fresh GUID, so the caller supplies the dot,
        /// as in ".png".
        /// </summary>
        public string CreateNewCachePath(string fileExtension)
        {
            return Path.Combine(PathToResources,Guid.NewGuid().ToString() + fileExtension);
        }

        private string TryGetFullPathForAbsentInCollectionFile(string file)
        {
            string result = string.Empty;

            string fileName = Path.GetFileName(file);

            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            result = GetFullPath(fileName);
            
            if (File.Exists(result))
            {
                return result;
            }

            return string.Empty;
        }
    }
}
