using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Images;
using MiplWrapper;

namespace Common.Core.Interfaces
{
	public interface IPreviewLoader
	{
		/// <summary>
		/// Thumbnails come back as an IMiplImage. The GetPreview calls return WPF bitmaps.
		/// </summary>
		IMiplImage GetThumbnail(string fileName, Size requestedSize, ImageOpenFlagWrapper flag);

		BitmapFrame GetPreview(string fileName, Size requestedSize);

		/// <summary>
		/// The file's preview fitted into the size; a smaller image keeps its own size unless
		/// allowUpscale. Null when the file can't be read.
		/// </summary>
		IPreviewImage GetPreview(string fileName, IntSize size, bool allowUpscale);

		BitmapFrame GetPreviewFromImageData(MiplImageData data, Size size);

		/// <summary>
		/// Returns one bitmap per requested size, keyed by int.
		/// </summary>
		Dictionary<int, BitmapSource> GetPreviews(string fileName, IList<Size> sizes);

		/// <summary>
		/// The file's thumbnail at the size, read by the engine; the result holds no bitmap when the
		/// file can't be read.
		/// </summary>
		IResult<BitmapSource> GetThumbnailNative(string fileName, IntSize size);
	}
}
