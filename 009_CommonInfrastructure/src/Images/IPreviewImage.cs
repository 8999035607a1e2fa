using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Common.Infrastructure.Images
{
    /// <summary>
    /// The preview of an image.
    /// </summary>
    public interface IPreviewImage : IDisposable
    {
        BitmapFrame Source { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// The preview as an image control, for the views that show it.
        /// </summary>
        IImageControl UniformImage { get; }

        IImageControl UniformToFillImage { get; }

        /// <summary>
        /// The preview encoded as a file's bytes, as the preview caches keep it.
        /// </summary>
        byte[] GetBytes();

        /// <summary>
        /// Brings the preview into the monitor's colours; true when it changed.
        /// </summary>
        Task<bool> UpdateColorContextAsync();
    }
}
