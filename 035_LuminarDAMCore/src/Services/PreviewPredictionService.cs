using System;
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Services
{
    /// <summary>
    /// Asks for the preview of the image shown in the size the view needs; a preview already at
    /// hand in that size and state needs no new one.
    /// </summary>
    public class PreviewPredictionService
    {
        private readonly IPreviewManager _previewManager;

        public PreviewPredictionService(IPreviewManager previewManager, GalleryManager galleryManager, ITaskManager taskManager)
        {
            _previewManager = previewManager;
        }

        public void GetPreviewsWithPrediction(IDAMImageModel model, IImagePreviewDataModel currentPreview, Action<ImagePreviewDataModel> previewUpdated)
        {
            if (model == null)
            {
                return;
            }
            Enums.PreviewSizeEnum neededSize = _previewManager.GetNeededPreviewSize();
            if (currentPreview != null && currentPreview.PreviewSize >= neededSize && currentPreview.StateHash == model.CurrentState?.Hash)
            {
                return;
            }
            _previewManager.EnqueueUpdatePreview(new ImageGetPreviewParameters(model, neededSize, x =>
            {
                if (x is ImagePreviewDataModel preview)
                {
                    previewUpdated?.Invoke(preview);
                }
            }), CancellationToken.None, SubPriorityEnum.HighPriority);
        }
    }
}
