using Common.Core.Managers;
using Common.ImageProcessing.Primitives;
using Cropping.Enums;
using System.Windows.Media.Imaging;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Cropping.Interfaces
{
    /// <summary>
    /// The crop control as its view model drives it: the image it crops, the crop frame in image
    /// pixels, the frame's ratio, the image angle and the guides.
    /// </summary>
    public interface ICrop
    {
        /// <summary>
        /// The image the control shows, as last set.
        /// </summary>
        BitmapSource GetSourceImage();

        /// <summary>
        /// Shows a new image of the given full size in pixels, with the crop frame around all of it.
        /// </summary>
        void SetImage(BitmapSource image, Size imagePixelSize);

        /// <summary>
        /// Replaces the image shown, keeping the sizes and the crop frame.
        /// </summary>
        void UpdateImage(BitmapSource image);

        /// <summary>
        /// Lays the crop frame out on an image of the given size: the frame's size, the image angle
        /// and the frame's center, in image pixels.
        /// </summary>
        void SetImageData(Size imagePixelSize, Size cropPixelSize, double angle, Point cropCenter);

        /// <summary>
        /// As above, with the frame's ratio (width and height parts); isRatioFixed holds the frame to it.
        /// </summary>
        void SetImageData(Size imagePixelSize, Size cropPixelSize, double angle, Point cropCenter, DoubleSize cropRatio, bool isRatioFixed);

        /// <summary>
        /// Shows a new image and lays the crop frame out on it at once.
        /// </summary>
        void SetImageAndImageData(BitmapSource image, Size imagePixelSize, Size cropPixelSize, double angle, Point cropCenter, DoubleSize cropRatio, bool isRatioFixed);

        /// <summary>
        /// Readies the control for a new crop; its changes are recorded in the history manager given.
        /// </summary>
        void Init(bool isEditor, CropHistoryManager historyManager);

        /// <summary>
        /// Puts the crop frame back around the whole image, unturned.
        /// </summary>
        void ResetImageData();

        /// <summary>
        /// Holds the frame to a ratio; the width and height give a Custom ratio.
        /// </summary>
        void SetCropRatio(CropRatioEnum ratio, double customWidth, double customHeight);

        void SetImageAngle(double angle);

        /// <summary>
        /// Turns the image for the preview while the angle is dragged.
        /// </summary>
        void SetImageAngleProcessing(double angle);

        void SetIsRotating(bool isRotating);

        void SetCropPixelWidth(int width);

        void SetCropPixelHeight(int height);

        void SetGoldenRatio(bool isGoldenRatio);
    }
}
