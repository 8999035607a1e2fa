using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Imaging;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// A document's cache of resources on disk (images, masks, history steps) and its packing into a document file.
    /// </summary>
    public interface ICacheManager : IDisposable
    {
        string ResourcesPath { get; }

        string MainFileDocumentPath { get; }

        string DocumentPath { get; }

        IReadOnlyCollection<DataModels.CacheInfo> CachedCollectionList { get; }

        string GetNameHistoryStepFile(string nameHistoryStep);

        List<byte> GetCompressData(string pathToFile, CancellationToken cancellationToken);

        void AddLoadingCacheName(string sKey, string sValue);

        string AddPreviewToFiltersPreviewCollection(uint idFilter, string cachePath, string pathToFile, BitmapSource texturePreview);

        string GetMaskCachedFile(Guid maskState);

        string AddMaskToResources(Guid maskState, List<byte> data);

        string SerializeCacheName(string cacheFileName);

        string GetCachedPathByFileName(string pathToFile);

        string AddImageFileToCache(string pathToFile);

        /// <summary>
        /// With isForce set, the file is copied into the cache again even when a copy is there.
        /// </summary>
        string AddImageFileToCache(string pathToFile, bool isForce);

        string AddInitialImageFileToCache(string pathToFile);

        string AddBracketToCache(string pathToFile);

        /// <summary>
        /// Puts a file that an effect uses (a texture, an image) into the resources, keyed by its
        /// source path; gives the cached file's path.
        /// </summary>
        string AddFileToCache(string pathToFile);

        /// <summary>
        /// The source path of a cached file, by its cache name; empty when it was not added by its path.
        /// </summary>
        string GetOriginalNameToResourceByCacheName(string cacheName);

        /// <summary>
        /// The source file's name of a cached file; the sky texture's source path, by which the sky
        /// textures are found.
        /// </summary>
        string GetNameByKey(string key);

        string GetSkyTextureNameByKey(string key);

        string AddMiplImageToCache(IMiplImage image);

        void AddToTemporaryCollection(string cachedFileName);

        void AddToTemporaryCollection(List<string> cachedFilesNames);

        string GetPathFileByKey(string key);

        string GetResourceNameByKey(string key);

        string GetFullPathToResource(string resourceName);

        List<byte> GetMaskFromResources(Guid fileName, CancellationToken cancellationToken);

        bool LoadDocumentFile(string fileName);

        bool SaveDocumentFile(string fileName);

        void PackingDocument(string archiveName);

        void CleanCacheBeforeSave();

        void Init();

        ICacheManager RemoveTempFiles();

        /// <summary>
        /// Puts the files (source path, path in the resources) into the resources, where they are not yet.
        /// </summary>
        void AddPreloadedResourcesToCache(Dictionary<string, string> fileToPath);
    }
}
