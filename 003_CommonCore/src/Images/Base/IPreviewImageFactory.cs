using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Images;

namespace Common.Core.Images.Base
{
    /// <summary>
    /// Makes previews from a decoded frame, a cached file's bytes or an engine image; null when
    /// there is no image.
    /// </summary>
    public interface IPreviewImageFactory
    {
        IPreviewImage CreatePreview(BitmapFrame preview);

        IPreviewImage CreatePreview(byte[] buffer);

        IPreviewImage CreatePreview(ICommonImageInfo image);
    }
}
