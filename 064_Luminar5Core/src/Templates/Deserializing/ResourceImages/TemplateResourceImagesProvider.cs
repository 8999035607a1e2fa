/*
 * Loads template and category preview images from disk as lazy images, falling back to a default
 * icon read from this assembly, and saves template icons. Big and small collection images and
 * template icons come from fixed file names inside the directory the caller passes. Category
 * images named "<guid>.jpg" are looked up first in the default templates Resources folder and then
 * in the purchased templates Config\Resources folder. Both folders are created on first use and
 * then reused. The fallback is one instance built in the constructor, which lets callers detect
 * "not found" by reference comparison.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar5.Core.Templates.Deserializing.ResourceImages
{
    internal class TemplateResourceImagesProvider : ITemplateResourceImagesProvider, ITemplateResourceImagesSaver
    {
        private const string BigImageName = "big.jpg";
        private const string SmallImageName = "small.jpg";
        private const string IconName = "icon.jpg";
        private const string ResourcesFolderName = "Resources";
        private const string ConfigFolderName = "Config";
        /// <summary>
        /// Name of the fallback icon resource read from this assembly.
        /// </summary>
        private const string DefaultTemplateIconName = "legacy_64.jpg";

        private readonly IFileSystem _fileSystemApi;
        private readonly IImageFactory _imageFactory;
        private readonly IPathsProvider _pathsProvider;
        /// <summary>
        /// The single fallback instance returned for every missing or unreadable image;
        /// GetCategoryImageAsync compares results against it by reference.
        /// </summary>
        private readonly LazyImageControl _defaultImage;

        private IDirectoryInfo? _defaultImagesFolder;
        /// <summary>
        /// Resolved on first access and cached. CreateDirectory also creates the folder if it is
        /// missing.
        /// </summary>
        private IDirectoryInfo? DefaultImagesFolder => _defaultImagesFolder ?? (_defaultImagesFolder = GetDefaultImagesFolder());

        private IDirectoryInfo? _purchasedImagesFolder;
        private IDirectoryInfo? PurchasedImagesFolder => _purchasedImagesFolder ?? (_purchasedImagesFolder = GetPurchasedImagesFolder());

        /// <summary>
        /// Example: purchased templates path P gives "P\Config\Resources", created if it is absent.
        /// </summary>
        private IDirectoryInfo GetPurchasedImagesFolder()
        {
            var folder = Path.Combine(_pathsProvider.GetPurchasedTemplatesFolderPath(),
                ConfigFolderName,
                ResourcesFolderName);
            return _fileSystemApi.Directory.CreateDirectory(folder);
        }

        public TemplateResourceImagesProvider(
            IFileSystem fileSystemApi,
            IImageFactory imageFactory,
            IPathsProvider pathsProvider)
        {
            _fileSystemApi = fileSystemApi;
            _imageFactory = imageFactory;
            _pathsProvider = pathsProvider;
            // The fallback icon is read once here and shared by every later lookup.
            _defaultImage = LoadDefaultImage();
        }

        public Task<LazyImageControl?> GetTemplateCollectionBigImageAsync(IDirectoryInfo directoryInfo)
        {
            return GetImageControlAsync(directoryInfo, BigImageName);
        }

        public Task<LazyImageControl?> GetTemplateCollectionSmallImageAsync(IDirectoryInfo directoryInfo)
        {
            return GetImageControlAsync(directoryInfo, SmallImageName);
        }

        public Task<LazyImageControl?> GetTemplateImageAsync(IDirectoryInfo directoryInfo)
        {
            return GetImageControlAsync(directoryInfo, IconName);
        }

        /// <summary>
        /// Guid "abc" looks for "abc.jpg" in the default folder and then in the purchased folder.
        /// If neither has a readable file, the default image is returned.
        /// </summary>
        public async Task<LazyImageControl> GetCategoryImageAsync(string guid)
        {
            var imageName = guid + ".jpg";
            var image = await GetImageControlAsync(DefaultImagesFolder, imageName).FreeContext();
            // Reference equality works because GetImageControlAsync returns the _defaultImage
            // field itself on a miss. It never returns a copy.
            if (image == _defaultImage)
            {
                image = await GetImageControlAsync(PurchasedImagesFolder, imageName).FreeContext();
            }
            return image;
        }

        public async Task<bool> SaveTemplateImageAsync(IImageControl image, IDirectoryInfo templateDir)
        {
            // A null image returns false without touching the disk.
            if (image == null)
            {
                return false;
            }

            // The icon is always written as "icon.jpg" in the template folder, the same name that
            // GetTemplateImageAsync reads.
            string fileName = Path.Combine(templateDir.FullName, IconName);
            var saveResult = await image.SaveToJpgAsync(fileName).FreeContext();
            return saveResult;
        }

        private LazyImageControl LoadDefaultImage()
        {
            var bytes = Assembly.GetExecutingAssembly().ReadFileBytesFromAssembly(DefaultTemplateIconName);
            return _imageFactory.CreateLazyImage(bytes);
        }

        /// <summary>
        /// Returns a new lazy image from the file's bytes. It returns the shared default when the
        /// file is missing or access is denied; other I/O errors propagate to the caller.
        /// </summary>
        private async Task<LazyImageControl?> GetImageControlAsync(IDirectoryInfo? directoryInfo, string imageName)
        {
            var path = Path.Combine(directoryInfo.FullName, imageName);
            if (_fileSystemApi.File.Exists(path))
            {
                byte[]? bytes = null;
                try
                {
                    bytes = await _fileSystemApi.File.ReadAllBytesAsync(path).FreeContext();
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warning($"Failed to access image file by path '{path}'", ex);
                }

                if (bytes != null)
                {
                    return _imageFactory.CreateLazyImage(bytes);
                }
            }

            return _defaultImage;
        }

        /// <summary>
        /// Example: default templates path D gives "D\Resources", created if it is absent.
        /// </summary>
        private IDirectoryInfo GetDefaultImagesFolder()
        {
            string folder = Path.Combine(_pathsProvider.GetDefaultTemplatesFolderPath(), ResourcesFolderName);
            var directoryInfo = _fileSystemApi.Directory.CreateDirectory(folder);
            return directoryInfo;
        }
    }
}
