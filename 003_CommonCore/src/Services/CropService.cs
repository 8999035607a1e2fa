/*
 * Applies a crop through CropManager and records a "Crop: Apply" history step. It also passes
 * through the manager's query for the image without its crop.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Localizer.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Core.Services
{
    public class CropService
    {
        private HistoryService _historyService;
        private CropManager _cropManager;

        public CropService(HistoryService historyService, CropManager cropManager)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _cropManager = cropManager ?? throw new ArgumentNullException(nameof(cropManager));
        }

        /// <summary>
        /// The history step is added right after the crop task is obtained and before it is
        /// awaited, so recording does not wait for the crop to finish. The caller receives the crop
        /// task to await.
        /// </summary>
        public Task CropImage(IImageDocument document, ICropAdjustment cropAdjustment, CancellationToken cancellationToken)
        {
            var task = _cropManager.CropImage(document, cropAdjustment, cancellationToken);
            _historyService.AddStep(TranslatorExtension.Translate("Crop: Apply"), cancellationToken);
            return task;
        }

        public Task<ImageVary> GetFitToScreenWithoutCropAsync(IImageDocument document)
        {
            return _cropManager.GetImageWithoutCropAsync(document);
        }
    }
}
