using System.Drawing;
using System.IO;
using System.Threading;
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Managers.Special;
using Common.Core.MiplModels;
using Common.Core.Models;
using Common.Core.Models.Document;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Operations;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Interfaces;
using MiplWrapper;
using Prism.Events;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// Renders an image's preview in its current edit state: a preview document is made over the unedited preview,
    /// the state's history step, kept in the catalogue's cache under the state's guid, is replayed on its layers as
    /// the editor replays a step on its document (layers, filters and their values, masks, then orientation and
    /// crop), and the document's cropped result is turned into the preview by the preview processing handler.
    /// Without a step file the preview stays unedited. The replay goes through a layers manager of its own, which
    /// tells the interface nothing.
    /// </summary>
    public class PreviewProcessor
    {
        private readonly IPreviewLoader _previewLoader;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly SimpleLayersManager _layersManager;

        public PreviewProcessor(
            IPreviewLoader previewLoader,
            IFiltersInfo filtersInfo,
            IWorkspacesList workspacesList,
            IFiltersGroupFactory filtersGroupFactory,
            IHistoryStateLoader historyStateLoader,
            IImageSizeCalculator imageSizeCalculator,
            IPreviewImageFactory previewImageFactory,
            IEventAggregator eventAggregator)
        {
            _previewLoader = previewLoader.OrThrowIfNull(nameof(previewLoader));
            _previewImageFactory = previewImageFactory.OrThrowIfNull(nameof(previewImageFactory));
            _layersManager = new SimpleLayersManager(filtersInfo, workspacesList);
        }

        /// <summary>
        /// A document over the image, its one image layer named after the image's guid.
        /// </summary>
        public PreviewImageDocument CreatePreviewDocument(ICacheManager cacheManager, IMiplImage image, string guid,
            CancellationToken cancellationToken)
        {
            var imageStorage = new ImageStorage { ImageState = new ImageState() };
            imageStorage.ImageState.SetImageLoadState(new ImageLoadState());
            imageStorage.SetImageInfo(new ImageInfoModel().GetImageInfo(image, null, cancellationToken));

            var document = new PreviewImageDocument(image, new ProcessingManager(AppStorages.AppSettings.ProcessingSettings),
                cacheManager, imageStorage, cancellationToken)
            {
                Name = guid,
                CropManager = new CropManager(AppStorages.AppSettings.ProcessingSettings)
            };
            document.FlipRotateImageManager = new FlipRotateImageManager(imageStorage, null);
            _layersManager.InitImage(document, null, guid, null, cancellationToken);
            return document;
        }

        /// <summary>
        /// The document in the model's current state as a preview; null when the render gives no image.
        /// </summary>
        public IPreviewImage GetEditedPreview(PreviewImageDocument document, ImageGetPreviewParameters parameters)
        {
            var token = document.CancellationToken;
            var modelSize = new Size(parameters.Model.Width, parameters.Model.Height);
            var stepPath = document.CacheManager.GetNameHistoryStepFile(parameters.Model.CurrentState.Guid);
            if (File.Exists(stepPath))
            {
                var deserializeSpecific = new PreviewDeserializeSpecific(_previewLoader, modelSize,
                    document.ImageStorage.ImageInfo.ImageSize);
                var step = new SetHistoryStepModel(_layersManager);
                if (step.SetStep(document, deserializeSpecific, stepPath, token, true) == DocumentErrorsEnum.None)
                {
                    if (document.FlipRotateImageManager.FlipRotateInfo.GetImageOrientation() != step.Result.ImageOrientation)
                    {
                        document.FlipRotateImageManager.SetFlipRotateInfo(step.Result.ImageOrientation);
                    }

                    var crop = CropHelper.ChangeCropCanvasSize(step.Result.CropAdjustment, step.Result.PreferredCropImageSize,
                        document.ImageStorage.ImageInfo.ImageSize);
                    // The crop reaches the main processing before the render below; the fitted view's render
                    // that it also asks for is not waited for.
                    if (crop != null)
                    {
                        document.CropManager.CropImage(document, crop, token);
                    }
                }
            }

            token.ThrowIfCancellationRequested();
            var handler = new PreviewProcessingHandler(modelSize, _previewImageFactory, document.ImageStorage.FlipRotateInfo);
            return document.ProcessingManager.EnqueueOperationMainAsync(new PauseOperation<IPreviewImage>(handler.ProcessPreview))
                .GetAwaiter().GetResult();
        }
    }
}
