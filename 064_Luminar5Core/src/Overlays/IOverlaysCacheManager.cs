/*
 * Overlay texture cache: returns the cached bitmap for a path or adds it, and evicts by path.
 */
using System.Windows.Media.Imaging;

namespace Luminar5.Core.Overlays;

public interface IOverlaysCacheManager
{
	BitmapSource AddOrGetTextureFromCache(string filePath, string previewPath);

	void RemoveTexureFromCache(string filePath);
}
