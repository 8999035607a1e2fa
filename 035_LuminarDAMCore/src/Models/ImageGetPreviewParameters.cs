using System;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A request for an image's preview: the image, the size wanted, what to do with the preview,
    /// and whether it is made again even when one is kept.
    /// </summary>
    public class ImageGetPreviewParameters
    {
        public ImageGetPreviewParameters(IDAMImageModel model, PreviewSizeEnum previewSize, Action<IImagePreviewDataModel> previewAction = null, bool isForceUpdate = false)
        {
            Model = model;
            PreviewSize = previewSize;
            PreviewAction = previewAction;
            IsForceUpdate = isForceUpdate;
        }

        public IDAMImageModel Model { get; }

        public PreviewSizeEnum PreviewSize { get; }

        public Action<IImagePreviewDataModel> PreviewAction { get; }

        public bool IsForceUpdate { get; }
    }
}
