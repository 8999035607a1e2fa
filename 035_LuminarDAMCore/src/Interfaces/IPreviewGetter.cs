using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Gives the previews of catalogue images and image files that the extension panels show.
    /// </summary>
    public interface IPreviewGetter
    {
        /// <summary>
        /// The image's preview of the size given, of its original or of its current edit state.
        /// </summary>
        ImageSource GetImagePreview(IDAMImageModel imageModel, PreviewSizeEnum size, CancellationToken cancellationToken, bool originalState = true);

        BitmapSource GetBitmap(string path, IntSize size);
    }
}
