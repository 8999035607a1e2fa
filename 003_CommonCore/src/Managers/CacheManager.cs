/*
 * Keeps a working directory for one open image document in the application cache, named by a fresh
 * GUID. Contents holds Info.plist, Contents/History holds the history steps, and a resources
 * folder under History holds copied source files, masks and compressed image data. A
 * CachedResourcesCollection maps keys, usually source paths, to generated resource file names, so
 * one source is copied once. Init runs from the constructor: it sweeps old document directories,
 * builds the paths and opens a lock file that the sweep and LoadDocumentFile rely on. Saving zips
 * the tree into one archive, and loading extracts an archive back into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using Common.Core.Containers.Models;
using Common.Core.Interfaces;
using Common.Core.Storages;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Document;
using MiplWrapper;
using Unity;

namespace Common.Core.Managers
{
    public class CacheManager : IDisposable, ICacheManager
    {
        /// <summary>
        /// PackingDocument writes archive entries under these names, and LoadDocumentFile extracts
        /// them into the same folders, so both the archive layout and the cache layout follow from
        /// these constants.
        /// </summary>
        public const string ContentDirectory = "Contents";
        public const string HistoryDirectory = "History";
        public const string MainFileDocumentName = "Info.plist";
        /// <summary>
        /// Extension of the lock file, which is named after its own directory:
        /// &lt;guid&gt;\&lt;guid&gt;.data.
        /// </summary>
        public const string LockExt = ".data";
        public const string MaskdataExt = ".miplcompressedmaskdata";
        public const string ImagedataExt = ".miplcompressedimagedata";

        private readonly FiltersPreviewCollection _filtersPreviewCollection;
        protected readonly IPathsProvider PathsProvider;

        /// <summary>
        /// Files to put in the resources folder of the next saved archive. PackingDocument reads
        /// nothing else from that folder, so a cached file that was never added here is left out of
        /// the archive.
        /// </summary>
        private HashSet<string> _temporaryCollection;
        /// <summary>
        /// Held open with FileShare.None while this document's directory is in use. While it is
        /// open, the lock file cannot be deleted, so TryRemoveDocumentDirectory fails on this
        /// directory and leaves it in place.
        /// </summary>
        private FileStream _lockFileStream;

        public CacheManager(IPathsProvider pathsProvider)
        {
            // Resolved before Init because Init passes DocumentPath to this collection.
            _filtersPreviewCollection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
            PathsProvider = pathsProvider ?? throw new ArgumentNullException(nameof(pathsProvider));
            // Because Init runs inside the constructor, overrides of CheckApplicationCache and
            // InitCacheDocumentDirectories run before the body of any derived constructor.
            Init();
        }

        protected CachedResourcesCollection ResourcesCollection { get; private set; }
        protected string DocumentName { get; set; }
        protected string LockFilePath { get; set; }
        protected string HistoryPath { get; set; }
        protected string ContentPath { get; set; }
        public string ResourcesPath { get; protected set; }
        public string MainFileDocumentPath { get; protected set; }
        public string DocumentPath { get; protected set; }

        public IReadOnlyCollection<DataModels.CacheInfo> CachedCollectionList => ResourcesCollection.GetList();

        public string GetNameHistoryStepFile(string nameHistoryStep)
        {
            var name = nameHistoryStep + PathsProvider.HistoryStepExtension;
            return Path.Combine(HistoryPath, name);
        }

        public List<byte> GetCompressData(string pathToFile, CancellationToken cancellationToken)
        {
            // This is a substring test, not an extension test: any path that contains the
            // image-data extension anywhere passes, and every other path yields null. Cancellation
            // is checked once, before the read starts.
            if (!pathToFile.Contains(ImagedataExt))
            {
                return null;
            }
            cancellationToken.ThrowIfCancellationRequested();
            return LoadDocumentHelper.ReadFile(pathToFile);
        }

        public void AddLoadingCacheName(string sKey, string sValue)
        {
            // Registers the key and name pair only; no file is copied or checked.
            AddCacheToResourcesCollection(sKey, sValue);
        }

        public string AddPreviewToFiltersPreviewCollection(uint idFilter, string cachePath, string pathToFile,
            BitmapSource texturePreview)
        {
            return _filtersPreviewCollection.AddImageExpanded(idFilter, cachePath, pathToFile, texturePreview);
        }

        public string GetMaskCachedFile(Guid maskState)
        {
            // The mask file name comes from the GUID alone, so each mask state maps to one
            // resource name and a repeated state finds the same file.
            return ResourcesCollection.GetFullPath(maskState + MaskdataExt);
        }

        public string AddMaskToResources(Guid maskState, List<byte> data)
        {
            // When nothing is written, an empty string comes back, not null.
            if (maskState == Guid.Empty || data == null)
            {
                return string.Empty;
            }
            var pathToFile = GetMaskCachedFile(maskState);
            // An existing file for this state is kept unchanged and its path returned, so the
            // first data written for a GUID is the data that stays.
            if (!File.Exists(pathToFile))
            {
                SaveDocumentHelper.WriteFile(pathToFile, data);
            }
            return pathToFile;
        }

        public string SerializeCacheName(string cacheFileName)
        {
            // Only the file-name part is looked up, so a full cache path and a bare resource name
            // give the same key.
            return ResourcesCollection.GetKeyByResourceName(Path.GetFileName(cacheFileName));
        }

        public string GetCachedPathByFileName(string pathToFile)
        {
            return ResourcesCollection.GetResourceNameByKey(pathToFile);
        }

        public string AddImageFileToCache(string pathToFile) => AddImageFileToCache(pathToFile, false);

        public string AddImageFileToCache(string pathToFile, bool isForce)
        {
            if (string.IsNullOrEmpty(pathToFile) || !File.Exists(pathToFile))
            {
                return null;
            }

            // Reuse needs both a mapping for this source path and the mapped file still on disk.
            // isForce skips reuse and always makes a fresh copy under a new cache name.
            var fullPathResource = ResourcesCollection.GetFullPathToResourceByKey(pathToFile);
            if (!isForce && !string.IsNullOrEmpty(fullPathResource) && File.Exists(fullPathResource))
            {
                return fullPathResource;
            }

            // The key is registered before the copy. If File.Copy throws, the key points to a name
            // with no file, which the File.Exists check above treats as uncached on the next call.
            fullPathResource = ResourcesCollection.CreateNewCachePath(Path.GetExtension(pathToFile));
            AddCacheToResourcesCollection(pathToFile, Path.GetFileName(fullPathResource));
            File.Copy(pathToFile, fullPathResource);
            // File.Copy keeps the source's attributes. Resetting them to Normal clears read-only,
            // so the File.Delete calls in the cleanup methods can remove the copy.
            File.SetAttributes(fullPathResource, FileAttributes.Normal);
            return fullPathResource;
        }

        public virtual string AddInitialImageFileToCache(string pathToFile)
        {
            // Overrides can cache the initial image differently; the base does a plain, non-forced
            // add.
            return AddImageFileToCache(pathToFile);
        }

        /// <summary>
        /// This returns the resource file name, not the full path. Like AddImageFileToCache, the
        /// key is the source path, but an existing entry is returned without checking that its file
        /// still exists.
        /// </summary>
        public string AddBracketToCache(string pathToFile)
        {
            if (!File.Exists(pathToFile))
            {
                return string.Empty;
            }
            var resourceName = ResourcesCollection.GetResourceNameByKey(pathToFile);
            if (!string.IsNullOrEmpty(resourceName))
            {
                return resourceName;
            }
            var filePath = ResourcesCollection.CreateNewCachePath(Path.GetExtension(pathToFile));
            AddCacheToResourcesCollection(pathToFile, Path.GetFileName(filePath));
            File.Copy(pathToFile, filePath);
            File.SetAttributes(filePath, FileAttributes.Normal);

            // Returns the name only; AddFileToCache turns it into a full path.
            return Path.GetFileName(filePath);
        }

        /// <summary>
        /// A value that is no file (curve points, say) is given back as it is.
        /// </summary>
        public string AddFileToCache(string pathToFile)
        {
            if (!File.Exists(pathToFile))
            {
                return pathToFile;
            }
            var resourceName = AddBracketToCache(pathToFile);
            // An empty name from AddBracketToCache, meaning the file was missing at its own check,
            // gives null rather than a path.
            return string.IsNullOrEmpty(resourceName) ? null : ResourcesCollection.GetFullPath(resourceName);
        }

        public string GetOriginalNameToResourceByCacheName(string cacheName)
        {
            return ResourcesCollection.GetKeyByResourceName(cacheName);
        }

        public string GetNameByKey(string key)
        {
            // Despite the parameter name, key is looked up as a cache name. The result is the
            // file-name part of the original source path, e.g. C:\img\a.png gives a.png.
            return Path.GetFileName(GetOriginalNameToResourceByCacheName(key));
        }

        public string GetSkyTextureNameByKey(string key)
        {
            return GetOriginalNameToResourceByCacheName(key);
        }

        public string AddMiplImageToCache(IMiplImage image)
        {
            var compressedData = image.GetCompressedData();
            if (compressedData == null)
            {
                return string.Empty;
            }

            // There is no source file here, so the new cache path itself serves as the key. Every
            // call writes a new file, even for identical data, and returns the full path, unlike
            // AddBracketToCache.
            var filePath = ResourcesCollection.CreateNewCachePath(ImagedataExt);

            AddCacheToResourcesCollection(filePath, Path.GetFileName(filePath));
            SaveDocumentHelper.WriteFile(filePath, compressedData);

            return filePath;
        }

        public virtual void Dispose()
        {
            // Closes this document's lock before sweeping, so that lock no longer blocks the
            // sweep.
            CleanCacheDirectory();
        }

        public void AddToTemporaryCollection(string cachedFileName)
        {
            // Null or empty names are ignored, and the HashSet drops duplicates, so each file is
            // packed once.
            if (!string.IsNullOrEmpty(cachedFileName))
            {
                _temporaryCollection.Add(cachedFileName);
            }
        }

        public void AddToTemporaryCollection(List<string> cachedFilesNames)
        {
            cachedFilesNames?.ForEach(fileName => AddToTemporaryCollection(fileName));
        }

        public string GetPathFileByKey(string key)
        {
            return ResourcesCollection.GetFullPathToResourceByKey(key);
        }

        public string GetResourceNameByKey(string key)
        {
            return ResourcesCollection.GetResourceNameByKey(key);
        }

        public string GetFullPathToResource(string resourceName)
        {
            return ResourcesCollection.GetFullPathToResource(resourceName);
        }

        public List<byte> GetMaskFromResources(Guid fileName, CancellationToken cancellationToken)
        {
            var pathToFile = GetMaskCachedFile(fileName);
            // Cancellation is checked once, before the read starts.
            cancellationToken.ThrowIfCancellationRequested();
            return LoadDocumentHelper.ReadFile(pathToFile);
        }

        public virtual bool LoadDocumentFile(string fileName)
        {
            // Extracts into this manager's own DocumentPath and takes the lock again afterwards.
            return LoadDocumentFile(fileName, DocumentPath, true);
        }

        public bool SaveDocumentFile(string fileName)
        {
            try
            {
                // Any exception from deleting or packing is reported only as false, with no
                // detail.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                PackingDocument(fileName);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public void PackingDocument(string archiveName)
        {
            // FileMode.Create truncates any existing file. The archive mirrors the cache tree:
            // Contents\Info.plist, then Contents\History\<steps>, then
            // Contents\History\<resources>\<files>, with backslashes written literally into entry
            // names.
            using (var zipToOpen = new FileStream(archiveName, FileMode.Create))
            {
                using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                {
                    var contentName = ContentDirectory + "\\";
                    // Explicit directory entries make each folder exist after extraction, even
                    // when it holds no files.
                    archive.CreateEntry(contentName);
                    archive.CreateEntryFromFile(MainFileDocumentPath, contentName + MainFileDocumentName);

                    contentName += HistoryDirectory + "\\";
                    archive.CreateEntry(contentName);
                    // Takes only the top-level files of HistoryPath. The resources subfolder is
                    // not walked here; its files come from _temporaryCollection below.
                    foreach (var path in Directory.GetFiles(HistoryPath))
                    {
                        archive.CreateEntryFromFile(path, contentName + Path.GetFileName(path));
                    }

                    contentName += PathsProvider.ResourcesDirectoryName + "\\";
                    archive.CreateEntry(contentName);
                    // Each entry is tested with File.Exists and stored under its file name, so it
                    // must resolve to an existing path. Entries that don't are skipped without
                    // error.
                    foreach (var path in _temporaryCollection)
                    {
                        if (File.Exists(path))
                        {
                            archive.CreateEntryFromFile(path, contentName + Path.GetFileName(path));
                        }
                    }
                }
            }
        }

        public void CleanCacheBeforeSave()
        {
            // Deletes only files directly inside Contents, such as Info.plist, and leaves History
            // and resources alone. Emptying the temporary list means the next save packs only
            // resources added after this call.
            RemoveAllFilesFromDirectory(ContentPath);
            _temporaryCollection.Clear();
        }

        public void Init()
        {
            // The steps run in a set order. The sweep runs before this instance creates its own
            // directory. The paths must exist before ResourcesCollection is built from
            // ResourcesPath. The lock is opened last.
            _temporaryCollection = new HashSet<string>();

            CheckApplicationCache();
            InitCacheDocumentDirectories();

            ResourcesCollection = new CachedResourcesCollection(ResourcesPath);
            _filtersPreviewCollection.SetPathToCollection(DocumentPath);

            // FileMode.CreateNew throws if the file already exists, hence this check.
            if (!File.Exists(LockFilePath))
            {
                CreateLockFile();
            }
        }

        public virtual ICacheManager RemoveTempFiles()
        {
            // The base has no temporary files to remove; it returns itself so calls can be
            // chained.
            return this;
        }

        public void AddPreloadedResourcesToCache(Dictionary<string, string> fileToPath)
        {
            // Copies a source to its given destination only when the source exists and the
            // destination does not, creating folders as needed. Existing destinations are never
            // overwritten, and nothing is registered in ResourcesCollection.
            foreach (var (sourceFile, resourceFile) in fileToPath)
            {
                if (File.Exists(sourceFile) && !File.Exists(resourceFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(resourceFile));
                    File.Copy(sourceFile, resourceFile);
                }
            }
        }

        protected virtual void InitCacheDocumentDirectories()
        {
            // A new GUID on each call gives each manager its own directory, e.g.
            // <cache>\<guid>\Contents\History\<resources>. Creating that deepest folder also
            // creates all its parents.
            DocumentName = Guid.NewGuid().ToString();
            DocumentPath = Path.Combine(PathsProvider.GetCacheFolderPath(), DocumentName);
            LockFilePath = Path.Combine(DocumentPath, DocumentName + LockExt);
            ContentPath = Path.Combine(DocumentPath, ContentDirectory);
            MainFileDocumentPath = Path.Combine(ContentPath, MainFileDocumentName);
            HistoryPath = Path.Combine(ContentPath, HistoryDirectory);
            ResourcesPath = Path.Combine(HistoryPath, PathsProvider.ResourcesDirectoryName);

            // cache dir create
            Directory.CreateDirectory(ResourcesPath);
        }

        protected virtual bool LoadDocumentFile(string fileName, string destinationDirectory, bool lockStream)
        {
            // The lock stream must be closed before the directory holding the lock file can be
            // deleted.
            DeleteUnLockFile();
            try
            {
                // Only a locked load clears the old tree, and it deletes DocumentPath so
                // extraction starts empty. ExtractToDirectory throws when a file it writes already
                // exists, and that would end in false.
                if (lockStream && Directory.Exists(destinationDirectory))
                {
                    Directory.Delete(DocumentPath, true);
                }
                ZipFile.ExtractToDirectory(fileName, destinationDirectory);
                if (lockStream)
                {
                    // The lock is recreated only after a successful extraction; if extraction
                    // fails, the lock stays closed.
                    CreateLockFile();
                }
            }
            catch (Exception)
            {
                // Every failure becomes false, so the caller cannot tell a bad path from a bad
                // archive.
                return false;
            }

            return true;
        }

        protected void AddCacheToResourcesCollection(string sKey, string resourceName)
        {
            ResourcesCollection.AddResource(sKey, resourceName);
        }

        private void CreateLockFile()
        {
            // FileShare.None keeps every other handle, including delete attempts, off the file
            // until DeleteUnLockFile closes it.
            _lockFileStream = new FileStream(LockFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
        }

        private void DeleteUnLockFile()
        {
            // Does nothing when no lock is held, so a second call has no effect.
            if (_lockFileStream == null)
            {
                return;
            }
            _lockFileStream.Close();
            _lockFileStream = null;
        }

        protected virtual void CheckApplicationCache()
        {
            // With no cache folder there is nothing to sweep.
            if (!Directory.Exists(PathsProvider.GetCacheFolderPath()))
            {
                return;
            }

            var directoriesWithoutLockFiles = PathsProvider.GetTempDirectories();
            // Each directory the provider reports goes to TryRemoveDocumentDirectory, which leaves
            // in place any directory it cannot delete.
            directoriesWithoutLockFiles.ToList().ForEach(TryRemoveDocumentDirectory);
        }

        private void TryRemoveDocumentDirectory(string documentDirectory)
        {
            // The lock file name repeats the directory name, matching the layout built in
            // InitCacheDocumentDirectories.
            var lockFilePath = Path.Combine(documentDirectory, 
                Path.GetFileName(documentDirectory) + LockExt);
            try
            {
                if (File.Exists(lockFilePath))
                {
                    // While another manager holds this lock stream open, this delete throws, and
                    // the catch leaves the whole directory untouched.
                    File.Delete(lockFilePath);
                }

                foreach (var file in Directory.GetFiles(documentDirectory, "*", SearchOption.AllDirectories))
                {
                    // Attributes are reset before each delete so that read-only files do not stop
                    // the removal.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                Directory.Delete(documentDirectory, true);
            }
            catch
            {
                // ignored
            }
        }

        private void RemoveAllFilesFromDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }
            // Top level only; subfolders and their files remain.
            var paths = Directory.GetFiles(dir);
            paths.ToList().ForEach(File.Delete);
        }

        private void CleanCacheDirectory()
        {
            DeleteUnLockFile();
            CheckApplicationCache();
        }
    }
}
