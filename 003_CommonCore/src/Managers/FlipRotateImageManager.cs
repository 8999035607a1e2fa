using System;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Managers
{
    /// <summary>
    /// Keeps how a document's image is turned and mirrored, in the document's image storage. Each change also records, as FlipRotateDiff, the turn that leads from the old orientation to the new one.
    /// </summary>
    public class FlipRotateImageManager
    {
        private static readonly ImageOrientationEnum[] Orientations =
        {
            ImageOrientationEnum.kMiplImageOrientationNormal,
            ImageOrientationEnum.kMiplImageOrientationNormalFlipX,
            ImageOrientationEnum.kMiplImageOrientationNormalFlipXY,
            ImageOrientationEnum.kMiplImageOrientationNormalFlipY,
            ImageOrientationEnum.kMiplImageOrientationRotate90Flip,
            ImageOrientationEnum.kMiplImageOrientationRotate90,
            ImageOrientationEnum.kMiplImageOrientationRotate270Flip,
            ImageOrientationEnum.kMiplImageOrientationRotate270
        };

        private static readonly Point[] Probes = { new Point(0.1, 0.3), new Point(0.7, 0.2) };

        private readonly IImageStorage _imageStorage;
        private readonly IUIController _uiController;

        public FlipRotateImageManager(IImageStorage imageStorage, IUIController uiController)
        {
            _imageStorage = imageStorage ?? throw new ArgumentNullException(nameof(imageStorage));
            _uiController = uiController;
        }

        public FlipRotateInfo FlipRotateInfo => _imageStorage.FlipRotateInfo;

        public void SetFlipRotateInfo(ImageOrientationEnum imageOrientation)
        {
            var old = _imageStorage.FlipRotateInfo ?? new FlipRotateInfo();
            var info = new FlipRotateInfo(imageOrientation)
            {
                FlipRotateDiff = GetDifference(old, new FlipRotateInfo(imageOrientation))
            };
            _imageStorage.FlipRotateInfo = info;
            _imageStorage.UpdateImageSize(info);
        }

        /// <summary>
        /// Tells the interface the orientation the image has now.
        /// </summary>
        public void RaiseFlipRotateChanged()
        {
            _uiController?.RaiseFlipRotateChanged(FlipRotateInfo);
        }

        /// <summary>
        /// The orientation that, applied after the old one, gives the new one.
        /// </summary>
        private static ImageOrientationEnum GetDifference(FlipRotateInfo oldInfo, FlipRotateInfo newInfo)
        {
            return Orientations.FirstOrDefault(orientation =>
            {
                var step = new FlipRotateInfo(orientation);
                return Probes.All(point => AreClose(
                    FlipRotateHelper.ApplyFlipRotateTransformPoint(FlipRotateHelper.ApplyFlipRotateTransformPoint(point, oldInfo), step),
                    FlipRotateHelper.ApplyFlipRotateTransformPoint(point, newInfo)));
            });
        }

        private static bool AreClose(Point first, Point second)
        {
            return Math.Abs(first.X - second.X) < 1e-9 && Math.Abs(first.Y - second.Y) < 1e-9;
        }
    }
}
