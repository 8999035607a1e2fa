using System.Drawing;
using System.Threading;
using Common.Core.DataModels;
using Common.Infrastructure.Models.FlipRotate;
using Common.ImageProcessing.Primitives;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// A document's image: its size and information, state on screen, crop and orientation.
    /// </summary>
    public interface IImageStorage
    {
        ICropAdjustment CropAdjustment { get; set; }

        IImageState ImageState { get; set; }

        ImageInfo ImageInfo { get; set; }

        FlipRotateInfo FlipRotateInfo { get; set; }

        void SetImageSize(Size imageSize);

        void UpdateImageSize(FlipRotateInfo flipRotateInfo = null);

        void SetImageInfo(ImageInfo imageInfo);

        ImageInfo GetImageInfo(ILayer layer, CancellationToken token);
    }
}
