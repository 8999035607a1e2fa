using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Processing.RenderSettings;
using Common.Infrastructure.Enums;

namespace Common.Core.Managers
{
    /// <summary>
    /// Applies a crop to a document: the crop goes to every processing of the document and to its image storage, and the fitted view is rendered again.
    /// </summary>
    public class CropManager
    {
        private readonly CropSettingsHelper _cropSettingsHelper = new CropSettingsHelper();

        public CropManager(ProcessingSettings processingSettings)
        {
            ProcessingSettings = processingSettings;
        }

        public ProcessingSettings ProcessingSettings { get; }

        /// <summary>
        /// Completes when the fitted view with the crop has been rendered.
        /// </summary>
        public Task CropImage(IImageDocument document, ICropAdjustment cropAdjustment, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            document.ImageStorage.CropAdjustment = cropAdjustment?.Copy();
            document.ProcessingManager.EnqueueOperationAllMain(new CropOperation(cropAdjustment));
            var setting = _cropSettingsHelper.CreateRenderSettingForFitToScreen(ProcessingRenderEnum.Original, document.ImageStorage, cropAdjustment);
            return document.ProcessingManager.AddRenderOperationFitToScreenAsync(setting);
        }

        /// <summary>
        /// The whole image fitted to the screen with the crop switched off.
        /// </summary>
        public async Task<ImageVary> GetImageWithoutCropAsync(IImageDocument document)
        {
            var setting = _cropSettingsHelper.CreateRenderSettingForFitToScreenWithoutCrop(document.ImageStorage);
            var result = await document.ProcessingManager.AddRenderOperationFitToScreenAsync(setting);
            return result?.ImageCurrent;
        }
    }
}
