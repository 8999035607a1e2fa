using System.Collections.Concurrent;
using System.IO;
using System.Windows.Media.Imaging;

namespace Common.Core.Containers.Models
{
    /// <summary>
    /// Previews of the textures that filters use, saved beside the document's cache so that they need not be made again.
    /// </summary>
    public class FiltersPreviewCollection
    {
        public const string FileExtension = ".preview.png";

        private readonly ConcurrentDictionary<string, string> _previews = new ConcurrentDictionary<string, string>();
        private string _collectionPath = Path.GetTempPath();

        /// <summary>
        /// The folder new previews are saved in.
        /// </summary>
        public void SetPathToCollection(string path)
        {
            _collectionPath = path;
        }

        /// <summary>
        /// Saves the preview of a texture under the name of its cached copy and gives the preview's path.
        /// </summary>
        public string AddImageExpanded(uint idFilter, string cachePath, string pathToFile, BitmapSource texturePreview)
        {
            var previewPath = Path.Combine(_collectionPath, Path.GetFileNameWithoutExtension(cachePath) + FileExtension);
            if (texturePreview != null)
            {
                Directory.CreateDirectory(_collectionPath);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(texturePreview));
                using (var stream = File.Create(previewPath))
                {
                    encoder.Save(stream);
                }
            }

            _previews[pathToFile] = previewPath;
            _previews[cachePath] = previewPath;
            return previewPath;
        }

        /// <summary>
        /// The path of a texture's saved preview; a texture with none gives the path a preview would have beside it.
        /// </summary>
        public string GetFileNameExpanded(string path)
        {
            return _previews.TryGetValue(path, out var previewPath)
                ? previewPath
                : Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path) + FileExtension);
        }
    }
}
