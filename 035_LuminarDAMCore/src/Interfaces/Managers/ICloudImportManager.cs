/*
 * Applies fetched cloud data: adds active images with their database states, adds or updates
 * resources and states, and removes deleted images.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    public interface ICloudImportManager
    {
        Task AddCloudImagesAsync(List<CloudImage> activeImages, IEnumerable<IDBImageStateWrapper> dbStates);
        Task<bool> AddOrUpdateCloudResourcesAsync(List<CloudResource> cloudResources);
        Task<IEnumerable<IDBImageStateWrapper>> AddOrUpdateCloudStatesAsync(List<CloudState> cloudStates);
        void RemoveCloudImages(List<CloudImage> deletedImages);
    }
}
