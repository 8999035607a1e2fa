using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The catalog database.
    /// </summary>
    public interface IDBManager : IDisposable
    {
        IDAMCatalogPathsProvider CatalogPathsProvider { get; }

        /// <summary>
        /// Whether opening the catalog created it.
        /// </summary>
        bool IsCatalogCreatedInCurrentSession { get; }

        /// <summary>
        /// Opens the catalog and its previews' database, creating them when there are none.
        /// </summary>
        Task<OpenCatalogResult> LoadCatalogAsync(string catalogFilePath, string previewDBPath);

        void CloseDBContext();

        /// <summary>
        /// Completes when every operation queued so far has run.
        /// </summary>
        Task WaitDBOperationsAsync();

        /// <summary>
        /// The major version of the program that wrote the catalog at path; -1 when it is corrupted.
        /// </summary>
        int GetDBMajorVersion(string path);

        /// <summary>
        /// Marks the catalog at path with this program's major version.
        /// </summary>
        void SetDBMajorVersion(string path);

        List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> images, DBRefFolderWrapper refFolder, DBPathWrapper path);

        void ChangeImagesFolderSync(IEnumerable<IDAMImageModel> images, FolderPathModel folderPath);

        Task<bool> SetImagesMetadata(IEnumerable<SetImageExivDTO> imageExifs, SubPriorityEnum priority);

        Task<bool> SetImageMetadata(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes);

        void UpdateImagesAttributes(IEnumerable<IDBUserImgAttribWrapper> attributes);

        void SetLowPriorityImagesAttributes(IEnumerable<IDBUserImgAttribWrapper> attributes, IAttributeValue<int> value);

        Task<IDBImageStateWrapper> GetCurrentImageStateAsync(IDAMImageModel image);

        Task<List<DBResourceWrapper>> GetResourcesByHistoryStateIDAsync(long stateId);

        Task<IDBImageStateWrapper> CreateImageStateAsync(string name, string data, string hash, string guid, bool isOriginal, string stateVersion, string cropInfo, long imageOrientation, IEnumerable<OSPath> resources);

        Task<List<IDBImageStateWrapper>> CreateImageStatesAsync(IEnumerable<IDBImageStateData> states);

        Task<List<DBResourceWrapper>> CreateResourcesAsync(IEnumerable<Resource> resources);

        Task SetImagesStatesAsync(IEnumerable<IDAMImageModel> images);

        Task<IDBImageStateWrapper> GetImageStateByCloudIdAsync(string cloudId);

        Task SetStateCloudInfoAsync(IDBImageStateWrapper state, long updatedAt, long deletedAt, int syncStatus);

        Task<DBResourceWrapper> GetResourceByCloudIdAsync(string cloudId);

        Task SetResourceCloudInfoAsync(DBResourceWrapper resource, long updatedAt, long deletedAt, int syncStatus);

        List<IDBImageStateWrapper> GetCloudSyncDanglingImageStates();

        void ClearCloudSyncDanglingStates();

        List<DBResourceWrapper> GetCloudSyncDanglingResources();

        void ClearCloudSyncDanglingResources();

        Task<long> GetLastSyncAtAsync(CloudSyncType type);

        Task SetLastSyncAtAsync(CloudSyncType type, long value);
    }
}
