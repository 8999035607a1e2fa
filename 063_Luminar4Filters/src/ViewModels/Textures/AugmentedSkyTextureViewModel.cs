/*
 * Texture item view model. For built-in textures it loads preview and selected-preview images
 * named after the texture from two default folders supplied by the model. It falls back to the
 * base previews when the texture is custom or no matching file exists.
 */
using System.IO;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Luminar4.Filters.Models.Textures;
using System.Windows.Media.Imaging;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class AugmentedSkyTextureViewModel : BaseImageTextureViewModel
    {
        /// <summary>
        /// The preview file name is the texture Name plus this extension; for example, Name
        /// "Sunset" in folder "Previews" gives "Previews/Sunset.png" with the platform separator.
        /// </summary>
        private const string _previewFileExtension = ".png";
        private readonly string _defaultPreviewFolderPath;
        private readonly string _defaultSelectedPreviewFolderPath;

        public AugmentedSkyTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo, IPreviewLoader previewLoader)
            : base(model, resourceInfo, previewLoader)
        {
            // Checked before the model's folder getters are called on the next lines.
            model.VerifyNotNull(nameof(model));

            _defaultPreviewFolderPath = model.GetDefaultPreviewFolderPath();
            _defaultSelectedPreviewFolderPath = model.GetDefaultSelectedPreviewFolderPath();
        }

        protected override BitmapSource GetTexturePreview()
        {
            // Custom textures skip the default folder lookup entirely.
            if (!IsCustom && TryGetDefaultPreview(out var bitmapSource))
                return bitmapSource;

            return base.GetTexturePreview();
        }

        protected override BitmapSource GetTextureSelectedPreview()
        {
            if (!IsCustom && TryGetDefaultSelectedPreview(out var bitmapSource))
                return bitmapSource;

            return base.GetTextureSelectedPreview();
        }

        private bool TryGetDefaultPreview(out BitmapSource result)
        {
            result = GetPreviewBitmapSource(_defaultPreviewFolderPath);

            return result != null;
        }

        private bool TryGetDefaultSelectedPreview(out BitmapSource result)
        {
            result = GetPreviewBitmapSource(_defaultSelectedPreviewFolderPath);

            return result != null;
        }

        private BitmapSource GetPreviewBitmapSource(string folderPath)
        {
            // A null or empty folder, or a missing file, yields null, and the caller then uses the
            // base preview.
            if (string.IsNullOrEmpty(folderPath))
                return null;

            var filePath = Path.Combine(folderPath, Name + _previewFileExtension);
            if (!File.Exists(filePath))
                return null;

            var bitmapSource = new BitmapImage(new System.Uri(filePath));
            // A frozen Freezable is read-only and can be used from threads other than the one that
            // created it.
            if (bitmapSource.CanFreeze)
                bitmapSource.Freeze();

            return bitmapSource;
        }
    }
}
