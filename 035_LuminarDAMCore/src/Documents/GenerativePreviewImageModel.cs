/*
 * Feeds a generative render manager with the quickest available large preview of an image.
 * RequestPreview stores the model and sets up rendering from the image's guid, path and size. It
 * then starts, without awaiting, a fetch of an equal-or-smaller large preview from the memory
 * cache, falling back to the disk cache. When the fetch ends, the result is dropped if another
 * model was requested in the meantime. Otherwise it is converted with the monitor's color profile
 * and handed to the render manager.
 */
namespace Luminar.DAM.Core.Documents;

using System.Threading.Tasks;
using Common.Core.Images.Bitmap;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.EventArgs;
using Common.Native.Models;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

public class GenerativePreviewImageModel
{
    private readonly IGenerativeRenderManager _renderManager;
    private readonly IPreviewManager _previewManager;

    /// <summary>
    /// Tracks whether rendering was set up for the current model, so UpdatePreview can set it up
    /// first if needed.
    /// </summary>
    private bool _isLoadModel;
    private IDAMImageModel _imageModel;

    public GenerativePreviewImageModel(IGenerativeRenderManager renderManager, IPreviewManager previewManager)
    {
        _previewManager = previewManager;
        _renderManager = renderManager;
    }

    public void RequestPreview(IDAMImageModel imageModel)
    {
        _isLoadModel = false;
        _imageModel = imageModel;

        if (_imageModel != null)
        {
            LoadModel();

            // Not awaited, so RequestPreview returns before the caches are read.
            RequestPreviewAsync().DontAwait();
        }
    }

    private async Task RequestPreviewAsync()
    {
        var imageModel = _imageModel;
        if (imageModel != null)
        {
            var previewDataModel = await _previewManager.GetEqualOrLesserPreviewFromMemoryCacheAsync(imageModel, PreviewSizeEnum.Large);

            previewDataModel ??= await _previewManager.GetEqualOrLesserPreviewFromDiskCacheAsync(imageModel, PreviewSizeEnum.Large);

            // A newer RequestPreview call may have replaced the model during the awaits. In that
            // case the stale preview is not sent.
            if (!ReferenceEquals(imageModel, _imageModel))
            {
                return;
            }

            UpdatePreview(previewDataModel?.Preview);
        }
    }

    private void LoadModel()
    {
        if (_imageModel == null)
        {
            return;
        }

        InitRender(_imageModel);

        _isLoadModel = true;
    }

    private void InitRender(IDAMImageModel imageModel)
    {
        if (imageModel != null)
        {
            var imageSize = imageModel.GetCurrentImageSize();
            _renderManager.SetStartLoadingImage(imageModel?.DBImage.Guid, imageModel?.GetImagePath());
            _renderManager.InitRender(imageSize);
        }
    }

    private void UpdatePreview(Common.Infrastructure.Images.IPreviewImage previewImage)
    {
        if (!_isLoadModel)
        {
            LoadModel();
        }

        // Starts with args that carry no image, so the render manager still gets a call when the
        // preview is missing or can't be converted.
        var renderArgs = new RenderImageArgs(_imageModel.Guid, (Common.ImageProcessing.Primitives.ICommonImageInfo)null);

        if (previewImage != null)
        {
            var commonImageInfo = ImageConverters.GetCommonImageInfo(previewImage, MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile);
            if (commonImageInfo != null)
            {
                renderArgs = new RenderImageArgs(_imageModel.Guid, commonImageInfo);
            }
        }

        _renderManager.SetPreview(renderArgs);
    }
}
