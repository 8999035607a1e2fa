/*
 * Implements the image-importing interface for cloud catalogue images as a set of no-ops. The
 * update calls do nothing, and the awaitable ones return a task that is already complete. The only
 * live state is the folder-import flag, read through from the images manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The metadata of the cloud catalogue's images: it comes with them from the cloud, so nothing
    /// is read from files; the calls that wait for it end at once.
    /// </summary>
    public class CloudImageUpdatingManager : IImageImportingManager
    {
        private readonly IImagesManager _imagesManager;

        public CloudImageUpdatingManager(IImagesManager imagesManager)
        {
            _imagesManager = imagesManager;
        }

        public Action FinishMetadataUpdating { get; set; }

        /// <summary>
        /// Forwarded on each read, so it reflects the images manager's current state rather than a
        /// value taken at construction.
        /// </summary>
        public bool IsFoldersImporting => _imagesManager.IsFoldersImporting;

        public void UpdateNewImages(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel)
        {
        }

        public Task UpdateMetadataWithHighPriorityAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel, CancellationToken token)
        {
            // The task is already complete, so an await on it continues at once; the token is
            // never checked.
            return Task.CompletedTask;
        }

        public Task UpdateMetadataAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel = null)
        {
            return Task.CompletedTask;
        }

        public void UpdateImagesMetadataIfNeeded(IEnumerable<IDAMImageModel> imageModels)
        {
        }

        public void UpdateImageMetadataIfNeeded(IDAMImageModel imageModel)
        {
        }

        public void UpdateShortImageMetadataIfNeeded(IDAMImageModel imageModel)
        {
        }

        public ImportErrorType RemoveImageIfNotSupported(IDAMImageModel imageModel)
        {
            // Every image is reported as supported, so none is ever removed here.
            return ImportErrorType.NoError;
        }

        public void StopUpdate()
        {
        }

        public void StartUpdate()
        {
        }
    }
}
