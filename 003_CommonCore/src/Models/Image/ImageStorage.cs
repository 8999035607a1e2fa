/*
 * Keeps one image's info, crop adjustment and flip or rotation, and pushes the displayed size into
 * the associated ImageState. UpdateImageSize picks the crop size or the full size and swaps its
 * sides for quarter turns. SetImageSize then records the result as CurrentImageSize and updates
 * the state with the current FlipRotateInfo. ImageInfo and ImageState must be assigned before the
 * size methods run.
 */
using System;
using System.Drawing;
using System.Threading;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.MiplModels;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;

namespace Common.Core.Models.Image
{
    public class ImageStorage : IImageStorage
    {
        public ICropAdjustment CropAdjustment { get; set; }

        public IImageState ImageState { set; get; }

        public ImageInfo ImageInfo { set; get; }

        public FlipRotateInfo FlipRotateInfo { get; set; }

        public ImageStorage()
        {
            FlipRotateInfo = new FlipRotateInfo();
        }

        public void SetImageSize(Size imageSize)
        {
            new ImageResizing().GetMaxPossibleImageSize(imageSize);
            ImageInfo.CurrentImageSize = imageSize;
            ImageState.UpdateImageState(imageSize, FlipRotateInfo);
        }

        public void UpdateImageSize(FlipRotateInfo flipRotateInfo = null)
        {
            if (flipRotateInfo != null)
            {
                FlipRotateInfo = flipRotateInfo;
            }
            // A crop adjustment, when present, takes precedence over the full image size.
            var imageSize = CropAdjustment?.CropSize ?? ImageInfo.ImageSize;
            var angle = FlipRotateInfo.Angle;
            if (angle == RotationAngle.Deg90 || angle == RotationAngle.Deg270)
            {
                // Quarter turns swap the sides, so 4000×3000 at Deg90 becomes 3000×4000.
                imageSize = new Size(imageSize.Height, imageSize.Width);
            }
            SetImageSize(imageSize);
        }

        public void SetImageInfo(ImageInfo imageInfo)
        {
            ImageInfo = imageInfo;
            SetImageSize(ImageInfo.CurrentImageSize);
        }

        public ImageInfo GetImageInfo(ILayer layer, CancellationToken token)
        {
            // Only background image layers are accepted; other layer types throw, with the type
            // name as the message.
            if (layer.LayerType != Infrastructure.Enums.LayerTypeEnum.BackgroundImage)
            {
                throw new ArgumentException(layer.LayerType.ToString());
            }
            var imageInfoModel = new ImageInfoModel();
            // The file name from the current ImageInfo is preferred, with the layer name used when
            // there is no file info.
            var imageInfo = imageInfoModel.GetImageInfo(layer.ImageSource, ImageInfo?.FileInfo?.Name ?? layer.Name, token);
            return imageInfo;
        }
    }
}
