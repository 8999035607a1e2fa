using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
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

		BitmapFrame GetPreviewFromImageData(MiplImageData data, Size size);

		/// <summary>
		/// Returns one bitmap per requested size, keyed by int.
		/// </summary>
		Dictionary<int, BitmapSource> GetPreviews(string fileName, IList<Size> sizes);
	}
}
