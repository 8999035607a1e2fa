/*
 * Brings cloud sync results into the local catalog: resources and image states are created or
 * updated in the database, and cloud images are turned into image models and linked to their
 * states. The states returned by AddOrUpdateCloudStatesAsync fit the dbStates parameter of
 * AddCloudImagesAsync, and any state not found there is fetched from the database by its cloud id.
 * Every database step goes through GetDbManager and is skipped when it returns null. Image models
 * and the mobile node are reached through the container's cloud members. Cloud modification dates
 * pass through CheckDate, which falls back to the import date for zero or out-of-range values.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using DBCoreWinWrapper.Cloud;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Nodes;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using IMediaModel = Luminar.DAM.Core.Interfaces.IMediaModel;
using Resource = DBCoreWinWrapper.Resource;
using CloudStateEnum = Luminar.DAM.Core.DataModels.CloudSyncStatus;


namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Imports library entities from Cloud response
    /// </summary>
    public class CloudImportManager : ICloudImportManager
    {

        #region Constants

        /// <summary>
        /// CheckDate rejects dates outside 99% of the int range. For example, 2147483647 * 0.99
        /// truncates to a MaxThreshold of 2126008810, and -2147483648 * 0.99 truncates toward zero
        /// to a MinThreshold of -2126008811.
        /// </summary>
        private const double Threshold = 0.99;
        private const long MaxThreshold = (long)(int.MaxValue * Threshold);
        private const long MinThreshold = (long)(int.MinValue * Threshold);

        #endregion


        #region Private Properties

        /// <summary>
        /// Source of the cloud images manager, the node navigator, the storage and, by default, the
        /// database manager. RemoveCloudImages needs it, together with its Cloud and ImagesManager,
        /// to be set.
        /// </summary>
        private readonly MainContainer _mainContainer;
        private readonly IDAMPathsProvider _pathsProvider;
        /// <summary>
        /// Used only to write the documents of newly created states into the catalog's cache
        /// folder.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        #endregion

        /// <summary>
        /// For tests. To avoid problem with AMManager singleton.
        /// </summary>
        protected virtual IDBManager GetDbManager() => _mainContainer?.Cloud?.DBManager;

        public CloudImportManager(MainContainer mainContainer, IDAMPathsProvider pathsProvider, IFileSystem fileSystem)
        {
            _mainContainer = mainContainer;
            _pathsProvider = pathsProvider;
            _fileSystem = fileSystem;
        }


        #region Public functions

        /// <summary>
        /// Gets or creates models for all cloud images, then matches each cloud image to a model
        /// whose Guid equals its ExtId. Images with a StateId get that state applied and are
        /// collected so all their states are saved in one SetImagesStatesAsync call. Images without
        /// a StateId only get their last edit timestamp. When no models come back, only the final
        /// log runs.
        /// </summary>
        public async Task AddCloudImagesAsync(List<Common.Web.Cloud.DataModels.CloudImage> cloudImages, IEnumerable<IDBImageStateWrapper> dbStates)
        {

            Log.CloudInfo("Adding cloud images to catalog...");
            var imageModels = await AddCloudImagesAsync(cloudImages);

            var imagesWithStates = new List<IDAMImageModel>();
            if (imageModels.HasItems())
            {
                foreach (var cloudImage in cloudImages)
                {
                    // This is a linear search for each image, and if Guids repeat, the first
                    // matching model wins.
                    var damImageModel = imageModels.Where(im => im.Guid == cloudImage.ExtId).FirstOrDefault();
                    if (damImageModel != null)
                    {
                        if (cloudImage.StateId != null)
                        {
                            // A null dbStates or no matching cloud id leaves state null, and
                            // AddImageStateAsync then looks the state up in the database.
                            var state = dbStates?.FirstOrDefault(dbState => dbState.CloudId == cloudImage.StateId);
                            // A null ModificationDate becomes 0, which CheckDate rejects, so
                            // ImportDate is used instead.
                            var modificationDate = CheckDate(cloudImage.ModificationDate.GetValueOrDefault(), cloudImage.ImportDate);
                            await AddImageStateAsync(damImageModel, state, cloudImage.StateId, modificationDate);
                            // The image is collected even when AddImageStateAsync changed nothing,
                            // for example when the state was already current or could not be
                            // found.
                            imagesWithStates.Add(damImageModel);
                        }
                        else
                        {
                            var modificationDate = CheckDate(cloudImage.ModificationDate.GetValueOrDefault(), cloudImage.ImportDate);
                            damImageModel.SetLastEditTimestamp(modificationDate);
                        }
                    }
                }
                if (imagesWithStates.HasItems())
                {
                    // The states are stored only when the database manager is available.
                    var dbManager = GetDbManager();
                    if (dbManager != null)
                        await dbManager.SetImagesStatesAsync(imagesWithStates);
                }
                // All returned models, with or without a state, go to the mobile node. The refresh
                // task on the next line is not awaited, so this method can finish before the
                // refresh does.
                _mainContainer?.Cloud?.NodeManager?.NodeNavigator?.AddModelsToLuminarMobileNode(imageModels);
                _mainContainer?.Cloud?.Storage?.LuminarMobileNodeModel?.RefreshCurrentNodeAsync();
            }

            Log.CloudInfo($"Added {imageModels.Count} cloud images to catalog.");
        }

        /// <summary>
        /// Gets or creates image models for cloud images
        /// </summary>
        /// <param name="cloudImages"></param>
        /// <returns>Image models of the cloud images.</returns>
        private async Task<List<IDAMImageModel>> AddCloudImagesAsync(List<Common.Web.Cloud.DataModels.CloudImage> cloudImages)
        {
            return await _mainContainer.Cloud?.ImagesManager?.GetOrCreateImageModelsAsync(cloudImages);
        }

        /// <summary>
        /// Applies a cloud state through SetCurrentStateWithoutRaise, and only when the model's
        /// current state has a different cloud id, so applying the same state again does nothing. A
        /// null state triggers a database lookup by cloud id, and if that lookup also finds
        /// nothing, the model is left unchanged. Nothing happens when no database manager is
        /// available.
        /// </summary>
        private async Task AddImageStateAsync(IDAMImageModel damImageModel, IDBImageStateWrapper state, string cloudStateId, long modificationDate)
        {
            var dbManager = GetDbManager();
            if (dbManager != null)
            {
                // A model with no current state compares null to the incoming id, so it counts as
                // not current.
                var incomingStateIsCurrent = damImageModel.CurrentState?.CloudId == cloudStateId;
                if (!incomingStateIsCurrent)
                {
                    state ??= await dbManager.GetImageStateByCloudIdAsync(cloudStateId);
                    if (state != null)
                    {
                        var imageArgx = new EventArgs.ImageStateArgs(state, firstOnSetup: false, forceApply: false, callProcess: true, oldState: 0);
                        damImageModel.SetCurrentStateWithoutRaise(imageArgx, modificationDate);
                    }
                }
            }
        }


        /// <summary>
        /// Looks up the catalog model for each deleted cloud image and skips those with no model.
        /// The found models are removed in a single batch, and nothing is removed when none match.
        /// </summary>
        public void RemoveCloudImages(List<Common.Web.Cloud.DataModels.CloudImage> deletedImages)
        {
            List<IDAMImageModel> models = new List<IDAMImageModel>();
            foreach (var item in deletedImages)
            {
                var model = _mainContainer.Cloud.ImagesManager.GetImageModel(item);
                if (model != null)
                    models.Add(model);
            }

            if (models.HasItems())
            {
                _mainContainer.Cloud.ImagesManager.RemoveImagesFromCatalogImmediately(models, true);
            }
        }

        /// <summary>
        /// Resources already known by cloud id get their cloud info updated, and the rest are
        /// collected and created in one CreateResourcesAsync call. All of them are marked
        /// synchronized, and a null DeletedAt is stored as 0. With a database manager, every input
        /// is counted once, so the result is true. Without one, nothing is written and the result
        /// is true only for an empty list. For example, 3 resources with 1 existing gives 1 + 2 =
        /// 3, so the result is true.
        /// </summary>
        public async Task<bool> AddOrUpdateCloudResourcesAsync(List<Common.Web.Cloud.DataModels.CloudResource> cloudResources)
        {
            var existingResourcesCount = 0;
            var dbManager = GetDbManager();
            var newResources = new List<Resource>();
            if (dbManager != null)
            {
                foreach (var cloudResource in cloudResources)
                {
                    var existingResource = await dbManager.GetResourceByCloudIdAsync(cloudResource.Id);
                    if (existingResource != null)
                    {
                        await dbManager.SetResourceCloudInfoAsync(existingResource, cloudResource.UpdatedAt,
                            cloudResource.DeletedAt ?? 0, (int)CloudStateEnum.IsSynchronized);
                        existingResourcesCount++;
                    }
                    else
                        newResources.Add(new Resource(
                            new OSPath(cloudResource.FileName),
                            cloudResource.Id,
                            cloudResource.UpdatedAt,
                            cloudResource.DeletedAt ?? 0,
                            (int)CloudStateEnum.IsSynchronized));
                }
                if (newResources.HasItems())
                {
                    await dbManager.CreateResourcesAsync(newResources);
                }
            }

            return (cloudResources.Count == newResources.Count + existingResourcesCount);
        }

        /// <summary>
        /// Updates states already known by cloud id and creates the rest. The result lists the
        /// updated states first, followed by whatever CreateImageStatesAsync returned, and it is
        /// empty without a database manager.
        /// </summary>
        public async Task<IEnumerable<IDBImageStateWrapper>> AddOrUpdateCloudStatesAsync(List<Common.Web.Cloud.DataModels.CloudState> cloudStates)
        {
            var dbManager = GetDbManager();
            var result = new List<IDBImageStateWrapper>();
            if (dbManager != null)
            {
                var statesToCreate = new List<Common.Web.Cloud.DataModels.CloudState>();
                foreach (var cloudState in cloudStates)
                {
                    var existingState = await dbManager.GetImageStateByCloudIdAsync(cloudState.Id);
                    if (existingState != null)
                    {
                        await dbManager.SetStateCloudInfoAsync(existingState, cloudState.UpdatedAt, cloudState.DeletedAt ?? 0, (int)CloudStateEnum.IsSynchronized);
                        result.Add(existingState);
                    }
                    else
                    {
                        statesToCreate.Add(cloudState);
                    }
                }

                if (statesToCreate.HasItems())
                {
                    // The document of each new state goes to a file in the current catalog's cache
                    // documents folder, named by the state's ExtId, while the record's Data field
                    // is left empty.
                    var cacheDocumentsFolder = Path.Combine(dbManager.CatalogPathsProvider.GetCurrentCatalogFolderPath(), _pathsProvider.CacheDocumentsFolderName);

                    var statesData = new List<IDBImageStateData>();
                    foreach (var cloudState in statesToCreate)
                    {
                        var stateGuid = cloudState.ExtId.ToString();
                        var filePath = Path.Combine(cacheDocumentsFolder, stateGuid);
                        // Every file is written before any record is created, and an existing file
                        // with the same name is overwritten.
                        await _fileSystem.File.WriteAllTextAsync(filePath, cloudState.StateInfo?.ToString());

                        // Hash is a fresh random Guid for each created state, the orientation is
                        // fixed to Orientation1, and a null ResourceIds list stays null.
                        var stateData = new DBImageStateData()
                        {
                            Guid = stateGuid,
                            Name = "",
                            Data = "",
                            Hash = System.Guid.NewGuid().ToString(),
                            IsOriginal = false,
                            StateVersion = cloudState.Version,
                            CropInfo = cloudState.CropInfo?.ToString(),
                            ImageOrientation = (int)Common.ImageProcessing.EXIFOrientation.Orientation1,
                            ResourcesIds = cloudState.ResourceIds?.Select(resId => resId.ToString()).ToList(),
                            CloudId = cloudState.Id,
                            UpdatedAt = cloudState.UpdatedAt,
                            DeletedAt = cloudState.DeletedAt ?? 0,
                            SyncStatus = (int)CloudStateEnum.IsSynchronized
                        };
                        statesData.Add(stateData);
                    }
                    // Records are created in one batch. If the batch returns nothing, only the
                    // updated existing states are returned.
                    var states = await dbManager.CreateImageStatesAsync(statesData);

                    if (states.HasItems())
                    {
                        result.AddRange(states);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns checkDate when it is nonzero and within the thresholds, and newValue otherwise.
        /// For example, 1700000000 is kept, while 0 or 3000000000 (above MaxThreshold) yields
        /// newValue.
        /// </summary>
        private long CheckDate(long checkDate, long newValue)
        {
            if (checkDate <= MaxThreshold && checkDate >= MinThreshold && checkDate != 0)
                return checkDate;
            return newValue;
        }
        #endregion
    }
}
