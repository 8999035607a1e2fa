/*
 * Queues metadata reads for catalogue images on an UpdateMetadataQueue, which runs them against a
 * MetadataModel built here. New images, whether announced by the NewImagesAdded event or passed in
 * directly, are queued at low priority, and only those whose short metadata needs an update.
 * Callers that want to await the work get a task that the queue's callback completes, at low or
 * high priority. The single-image methods skip the queue and call the metadata model directly.
 * StopUpdate cancels the shared token and stops the queue; StartUpdate must follow it to supply a
 * fresh token and restart the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Enums;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Unity;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Metadata;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Reads the metadata of the catalogue's images from their files, in the background: the
    /// short form for images as they come in, the full form for those shown or asked for first.
    /// An image whose file is no image the catalogue takes leaves it and goes on the black list.
    /// </summary>
    public class ImageUpdatingManager : IImageImportingManager
    {
        private readonly IImagesManager _imagesManager;
        private readonly IVideoAttributesManager _videoAttributesManager;
        private readonly IFilePathsModel _blackListManager;
        private readonly MetadataModel _metadataModel;
        private readonly UpdateMetadataQueue _queue;
        /// <summary>
        /// The token for queued work that has no token of its own. StartUpdate replaces it after
        /// StopUpdate has cancelled it, so items queued before a stop keep the cancelled token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public ImageUpdatingManager(IDBManager dbManager, IImagesManager imagesManager, VideoAttributesManager videoAttributesManager, IExifLoader exifLoader,
            IEventMediatorContainer mediatorContainer, ISmartSearchManager smartSearchManager, IFilePathsModel blackListManager)
        {
            _imagesManager = imagesManager;
            _videoAttributesManager = videoAttributesManager;
            _blackListManager = blackListManager;
            _metadataModel = new MetadataModel(dbManager, imagesManager, exifLoader, mediatorContainer, blackListManager);
            _queue = new UpdateMetadataQueue(imagesManager, _metadataModel);
            // The action is read when the queue signals, so FinishMetadataUpdating can be assigned
            // after construction.
            _queue.FinishMetadataUpdating += () => FinishMetadataUpdating?.Invoke();
            // Without a mediator container, new images are not picked up on their own and must be
            // passed to UpdateNewImages.
            mediatorContainer?.GetEvents<ImageModelEventsGroup>().NewImagesAdded.Subscribe(images => UpdateNewImages(images, null));
        }

        public Action FinishMetadataUpdating { get; set; }

        public bool IsFoldersImporting => _imagesManager.IsFoldersImporting;

        public void UpdateNewImages(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel)
        {
            List<IDAMImageModel> images = imageModels.OrEmptyIfNull().ToList();
            // Video attributes are updated for the whole list before any filtering.
            _videoAttributesManager?.UpdateVideosMetadata(images);
            // Only images whose short metadata needs an update go into the item, and the list in
            // it may be empty.
            _queue.EnqueueUpdateMetadataLow(new UpdateImageMetadataModel(images.Where(_metadataModel.GetIsShortMetadataUpdateNeeded).ToList(), _metadataModel,
                _cancellationTokenSource.Token, catalogNodeModel, null));
            _queue.SetLowPriorityFinishAction();
        }

        public Task UpdateMetadataWithHighPriorityAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel, CancellationToken token)
        {
            // Continuations run asynchronously, so code awaiting the task does not run inside the
            // queue's callback on the thread that completes it.
            TaskCompletionSource completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Uses the caller's token instead of the shared one, so cancelling the shared token in
            // StopUpdate does not reach it. TrySetResult tolerates the callback firing more than
            // once.
            _queue.EnqueueUpdateMetadataHigh(new UpdateImageMetadataModel(imageModels.OrEmptyIfNull().ToList(), _metadataModel, token, catalogNodeModel,
                _ => completion.TrySetResult(), true));
            return completion.Task;
        }

        public Task UpdateMetadataAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel = null)
        {
            TaskCompletionSource completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.EnqueueUpdateMetadataLow(new UpdateImageMetadataModel(imageModels.OrEmptyIfNull().ToList(), _metadataModel, _cancellationTokenSource.Token,
                catalogNodeModel, _ => completion.TrySetResult(), true));
            return completion.Task;
        }

        public void UpdateImagesMetadataIfNeeded(IEnumerable<IDAMImageModel> imageModels)
        {
            // Filters to images that need a full update, and unlike UpdateNewImages it queues
            // nothing when none do.
            List<IDAMImageModel> images = imageModels.OrEmptyIfNull().Where(_metadataModel.GetIsFullMetadataUpdateNeeded).ToList();
            if (images.Count > 0)
            {
                _queue.EnqueueUpdateMetadataLow(new UpdateImageMetadataModel(images, _metadataModel, _cancellationTokenSource.Token, null, null, true));
            }
        }

        public void UpdateImageMetadataIfNeeded(IDAMImageModel imageModel)
        {
            if (imageModel != null && _metadataModel.GetIsFullMetadataUpdateNeeded(imageModel))
            {
                _metadataModel.FillImageMetadata(imageModel);
            }
        }

        public void UpdateShortImageMetadataIfNeeded(IDAMImageModel imageModel)
        {
            if (imageModel != null && _metadataModel.GetIsShortMetadataUpdateNeeded(imageModel))
            {
                _metadataModel.ReloadImageMetadata(imageModel);
            }
        }

        /// <summary>
        /// An image whose file can't be read as an image the catalogue takes leaves it.
        /// </summary>
        public ImportErrorType RemoveImageIfNotSupported(IDAMImageModel imageModel)
        {
            // Nulls, videos and images whose file can't be reached are left where they are and
            // reported as NoError; only an accessible still image is checked.
            if (imageModel == null || imageModel.IsVideo || !imageModel.GetIsImageAccessible())
            {
                return ImportErrorType.NoError;
            }
            // The exif loader is resolved from the container at call time, and the metadata is
            // read straight from the file.
            DBCoreWinWrapper.ImageMetadata metadata = ExivAttributesHelper.GetImageMetadataDTO(Common.Infrastructure.ApplicationEnvironment.IOContainer.Instance.Resolve<IExifLoader>(),
                new FileInfo(imageModel.GetImagePath()));
            if (ImportHelper.IsFileSupported(metadata))
            {
                return ImportErrorType.NoError;
            }
            // The path goes on the black list first. Removal is started without waiting, so
            // NotSupported can be returned before the image has left the catalogue.
            _blackListManager.AddFileToHash(imageModel.GetImagePath());
            _imagesManager.RemoveImagesFromCatalogImmediately(imageModel.ToSingleItemList()).DontAwait();
            return ImportErrorType.NotSupported;
        }

        public void StopUpdate()
        {
            // The token is cancelled first so that queued items holding it see the cancellation,
            // and then the queue is stopped.
            _cancellationTokenSource.Cancel();
            _queue.Stop();
        }

        public void StartUpdate()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _queue.Restart();
        }
    }
}
