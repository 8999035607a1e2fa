using System.Windows.Media.Imaging;
using Common.Core.DataModels;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// An image view that tools load their settings into while they are shown.
    /// </summary>
    public interface IImageViewModel
    {
        IBackgroundColorViewModel BackgroundColorViewModel { get; set; }

        BitmapSource Image { get; set; }

        BitmapSource OriginalImage { get; set; }

        BitmapSource WritableImage { get; set; }

        bool IsMaskVisible { get; set; }

        bool IsFillEmptyMask { get; set; }

        /// <summary>
        /// The rendered part of the image that a tool shows zoomed; null when no tool shows one.
        /// </summary>
        ImageVary PartImageZoom { get; set; }

        void LoadControlSettings(IControlSettings controlSettings);

        void ResetControlSettings();
    }
}
