/*
 * Keeps a disk cache of small JPEG previews for overlay texture files. AddOrGetTextureFromCache
 * works out a cache file name from the source file's parent folder name and file name, then
 * returns the cached image if that file exists. On a miss it asks the preview loader for a 128x128
 * preview, taken from the separate preview path when one is given and from the file itself
 * otherwise. It freezes that bitmap, writes it to the cache as a JPEG and returns it.
 * RemoveTexureFromCache computes the same cache name and deletes the file.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar5.Core.Overlays
{
    public class OverlaysCacheManager : IOverlaysCacheManager
    {
        private readonly IDAMPathsProvider _pathProvider;
        private readonly IPreviewLoader _previewLoader;
        /// <summary>
        /// Target preview size passed to the preview loader, together with allowUpscale: true.
        /// </summary>
        private readonly IntSize _textureSquarePreviewSize = new IntSize(128, 128);

        public OverlaysCacheManager(IDAMPathsProvider pathProvider, IPreviewLoader previewLoader)
        {
            _pathProvider = pathProvider;
            _previewLoader = previewLoader;
        }

        /// <summary>
        /// The cache name always comes from filePath, even when the image is built from
        /// previewPath, so each overlay file keeps one cache entry whatever its preview source.
        /// Returns null when no preview could be loaded.
        /// </summary>
        public BitmapSource? AddOrGetTextureFromCache(string filePath, string? previewPath)
        {
            var cacheFilePath = GetCacheFilePath(filePath);

            if (File.Exists(cacheFilePath))
            {
                return NativeImageCodec.LoadBitmapImageFromFile(cacheFilePath);
            }

            if (!string.IsNullOrEmpty(previewPath))
            {
                return GetPreviewFromFile(previewPath, cacheFilePath);
            }

            return GetPreviewFromFile(filePath, cacheFilePath);
        }
        public void RemoveTexureFromCache(string filePath)
        {
            string cacheFilePath = GetCacheFilePath(filePath);
            // Makes a single delete attempt; the caller gets no result back.
            FileOperationsHelper.TryDeleteFile(
                cacheFilePath,
                attempts: 1,
                millisecondsDelay: 100);
        }

        /// <summary>
        /// Example: "D:\Overlays\Dust\grain.png" becomes "&lt;texture cache
        /// folder&gt;\Dust_grain.png". Two files with the same parent folder name and file name in
        /// different trees map to the same entry.
        /// </summary>
        private string GetCacheFilePath(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            string subDirectory = fileInfo.Directory!.Name;
            string fileName = fileInfo.Name;
            return Path.Combine(_pathProvider.GetTextureCacheFolderPath(),
                subDirectory + "_" + fileName);
        }

        /// <summary>
        /// Writes the cache file only when a preview was produced, so a failed load is retried on
        /// the next call instead of being cached.
        /// </summary>
        private BitmapSource? GetPreviewFromFile(string filePath, string cacheFilePath)
        {
            BitmapSource? source = GetBitmapImage(filePath);

            if (source != null)
            {
                NativeImageCodec.WriteJpeg(source, cacheFilePath, JpegQuality: 80);
            }

            return source;
        }

        private BitmapSource? GetBitmapImage(string filePath)
        {
            var preview = _previewLoader.GetPreview(filePath, _textureSquarePreviewSize, allowUpscale: true);
            var source = preview?.Source;

            // A frozen WPF bitmap is immutable and can be used from threads other than the one
            // that created it.
            if (source?.CanFreeze == true)
            {
                source?.Freeze();
            }

            return source;
        }
    }
}
