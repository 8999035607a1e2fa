/*
 * Keeps the preview shown for the currently selected image. A Prism selection event updates
 * SelectedModel and, only while the ViewImageLuminar module is current, resets the image state to
 * the image's size and requests a preview. A request first shows the best cached preview no larger
 * than HD, then asks the prediction service for further previews. These arrive through
 * OnSingleImagePreviewUpdated and replace the shown preview unless it is already at least as large
 * for the same state hash. Each shown preview is reported through SingleImagePreviewUpdated along
 * with the image's crop or pixel size, and ZoomEnabled is published.
 */
#nullable enable
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models;
using Common.Infrastructure.Models.FlipRotate;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Services;
using Prism.Events;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Luminar.PreviewImage.Models
{
    public class PreviewImageModel : IPreviewImageModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPreviewManager _previewManager;
        private readonly PreviewPredictionService _previewPredictionService;
        /// <summary>
        /// Guid of the image whose previews were last requested; together with the shown preview's
        /// StateHash, it decides whether RequestPreview issues a new request.
        /// </summary>
        private string? _previewRequestedGuid = null;

        public IDAMImageModel? SelectedModel { get; private set; }

        public BitmapFrame? CurrentPreview { get; private set; } = null;

        /// <summary>
        /// Receives each shown frame and the size given to the image state; the frame is null when
        /// no preview was cached.
        /// </summary>
        public Action<BitmapFrame?, System.Drawing.Size>? SingleImagePreviewUpdated = null;

        /// <summary>
        /// Supplies the view size; LoadModel invokes it without a null check, so it has to be set
        /// before LoadModel runs.
        /// </summary>
        public Func<System.Windows.Size>? GetSizeView = null;

        /// <summary>
        /// Preview data currently shown, or null; its PreviewSize and StateHash decide whether
        /// later previews replace it.
        /// </summary>
        private ImagePreviewDataModel? _currentArgs = null;

        public PreviewImageModel(IPreviewManager previewManager, PreviewPredictionService previewPredictionService, IRenderManager renderManager)
        {
            _previewManager = previewManager ?? throw new ArgumentNullException(nameof(previewManager));
            _previewPredictionService = previewPredictionService ?? throw new ArgumentNullException(nameof(previewPredictionService));
            _renderManager = renderManager ?? throw new ArgumentNullException(nameof(renderManager));

            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            // Selection changes are handled on the UI thread for as long as this instance exists.
            _eventAggregator.GetEvent<SelectedImageModelChanged>().
                Subscribe(p => OnSelectedImageModelChanged(p.SelectedModel), ThreadOption.UIThread);
        }

        public void RequestPreview()
        {
            if (SelectedModel != null)
            {
                // A new request is made when another image is selected or when the selected
                // image's state hash differs from that of the shown preview; with the same guid
                // and the same hash the call does nothing.
                if (SelectedModel.Guid != _previewRequestedGuid || SelectedModel.CurrentState?.Hash != _currentArgs?.StateHash)
                {
                    // The cached preview may be null; UpdatePreview then clears CurrentPreview but
                    // still reports the image size.
                    var currentPreview = _previewManager.TryGetEqualOrLesserPreviewFromCache(SelectedModel, PreviewSizeEnum.PreviewHD);
                    UpdatePreview(currentPreview);

                    //ne proveryavam dali veche e pusnat requesta, zatova da se patelite da proverqvam predyd state
                    _previewPredictionService.GetPreviewsWithPrediction(SelectedModel, currentPreview, OnSingleImagePreviewUpdated);

                    _previewRequestedGuid = SelectedModel.Guid;
                }
            }
        }

        public void LoadModel()
        {
            var imageSize = GetImageSize(SelectedModel);
            var sizeView = GetSizeView!();
            // Rebuilds the image state with a default FlipRotateInfo; with no selected image,
            // GetImageSize supplies Size.Empty.
            _renderManager.ImageState.UpdateImageState(imageSize, sizeView, true, new FlipRotateInfo());
        }

        public void OnSelectedImageModelChanged(SelectedImageChangedParameters imageChangedParameters)
        {
            OnSelectedImageModelChanged(imageChangedParameters.SelectedModel);
        }

        /// <summary>
        /// The container is not used; the task is already completed once RequestPreview returns.
        /// </summary>
        public System.Threading.Tasks.Task RequestPreviewAsync(Luminar.DAM.Core.Containers.LuminarContainer luminarContainer)
        {
            RequestPreview();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void OnSelectedImageModelChanged(IDAMImageModel damImageModel)
        {
            SelectedModel = damImageModel;
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ViewImageLuminar))
            {
                LoadModel();
                RequestPreview();
            }
        }

        private void OnSingleImagePreviewUpdated(ImagePreviewDataModel args)
        {
            // The color-context conversion is queued for a preview of any image, before the guid
            // check; OnUpdateColorContext later ignores frames that are no longer shown.
            if (args.Preview.Source.ColorContexts[0] != Common.Native.Models.MonitorInfo.ColorContext)
            {
                //temp solution
                _previewManager.EnqueueUpdateColorContext(args.Preview, p => OnUpdateColorContext(p.Source));
            }

            if (SelectedModel?.Guid == args.ImageGuid)
            {
                // A preview of the same state with a size no larger than the shown one is dropped;
                // a larger size, or any size for a different hash, replaces it.
                if (_currentArgs != null && _currentArgs?.PreviewSize >= args.PreviewSize && _currentArgs?.StateHash == args.StateHash)
                {
                    //do not update small preview
                }
                else
                {
                    UpdatePreview(args);
                }
            }
        }

        private void UpdatePreview(ImagePreviewDataModel? previewDataModel)
        {
            _currentArgs = previewDataModel;
            CurrentPreview = previewDataModel?.Preview?.Source;
            // The preview carries no image size, so the size is the crop size or the full pixel size
            // of the selected image.
            var damCurrentImageSize = System.Drawing.Size.Empty;
            var imageSize = damCurrentImageSize == System.Drawing.Size.Empty ? GetImageSize(SelectedModel) : damCurrentImageSize;

            // The image state is rebuilt only when the size changes, so a further preview of the
            // same image at the same size does not reset it.
            if (imageSize != _renderManager.ImageState.ImageStateInfo.ImagePixelSize)
            {
                _renderManager.ImageState.UpdateImageState(imageSize, new FlipRotateInfo());
            }

            SingleImagePreviewUpdated?.Invoke(previewDataModel?.Preview?.Source, imageSize);
            // ZoomEnabled is published after every update, including one with no preview frame.
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
        }

        private System.Drawing.Size GetImageSize(IDAMImageModel? imageModel)
        {
            if (imageModel == null)
            {
                return System.Drawing.Size.Empty;
            }

            if (CropHelper.TryGetSize(imageModel.CurrentState?.CropInfo, out System.Drawing.Size cropSize))
            {
                return cropSize;
            }

            return new System.Drawing.Size(imageModel.Width, imageModel.Height);
        }

        private void OnUpdateColorContext(BitmapFrame preview)
        {
            // The preview is converted in place, so its frame shows only while that preview is
            // still the current one: not after another image is selected or a sharper preview came.
            if (_currentArgs?.Preview?.Source != preview)
            {
                return;
            }

            CurrentPreview = preview;
            // The size is recomputed from the selected image, as UpdatePreview does, so listeners
            // get the same pair of values.
            var imageSize = GetImageSize(SelectedModel);
            SingleImagePreviewUpdated?.Invoke(preview, imageSize);
        }
    }
}
