using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Gives the catalogue images' previews from the memory cache, then the disk cache, else
    /// made from the image file (and then kept in both). A preview is kept under its image, pixel
    /// size and edit state, so a new edit state misses the cache; the original is kept under no
    /// state.
    /// </summary>
    public class PreviewManager : IPreviewManager
    {
        /// <summary>
        /// The size of the previews sent as base64 text (the assistant's and the feedback's).
        /// </summary>
        private const PreviewSizeEnum Base64PreviewSize = PreviewSizeEnum.Large;

        private readonly IPreviewMemoryCache _memoryCache;
        private readonly IPreviewDiskCacheManager _diskCache;
        private readonly IPreviewLoader _previewLoader;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly MainContainer _mainContainer;

        public PreviewManager(IPreviewMemoryCache memoryCache, IPreviewDiskCacheManager diskCache, IPreviewLoader previewLoader,
            IPreviewImageFactory previewImageFactory, IDAMCatalogPathsProvider catalogPathsProvider, MainContainer mainContainer)
        {
            _memoryCache = memoryCache.OrThrowIfNull(nameof(memoryCache));
            _diskCache = diskCache.OrThrowIfNull(nameof(diskCache));
            _previewLoader = previewLoader;
            _previewImageFactory = previewImageFactory;
            _catalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _mainContainer = mainContainer;
        }

        public PreviewSizeEnum GetNeededPreviewSize()
        {
            return PreviewSizeEnum.Preview;
        }

        public void EnqueueUpdatePreview(ImageGetPreviewParameters parameters, CancellationToken token, SubPriorityEnum priority)
        {
            _mainContainer.Current.TaskManager.Schedule(() =>
            {
                if (parameters?.Model == null || token.IsCancellationRequested)
                    return;

                var preview = parameters.IsForceUpdate
                    ? MakePreview(parameters.Model, parameters.PreviewSize, parameters.Model.CurrentState?.Hash)
                    : GetPreview(parameters.Model, parameters.PreviewSize, parameters.Model.CurrentState?.Hash);
                if (preview != null)
                {
                    parameters.PreviewAction?.Invoke(new ImagePreviewDataModel(parameters.Model.Guid, preview, parameters.PreviewSize,
                        parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate));
                }
            }, PriorityEnum.Normal, priority);
        }

        public void CleanDiskCache(IDBManager dbManager)
        {
            Task.Run(async () =>
            {
                var images = await dbManager.GetAllImagesAsync().ConfigureAwait(false);
                _diskCache.CleanPreviewsOfRemovedImages(images.Select(x => x.Guid).ToHashSet());
                _diskCache.CleanOldPreviews();
            }).DontAwaitLogError();
        }

        public ImagePreviewDataModel TryGetEqualOrLesserPreviewFromCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            return FindEqualOrLesser(model, previewSize, true) ?? FindEqualOrLesser(model, previewSize, false);
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return Task.FromResult<IImagePreviewDataModel>(FindEqualOrLesser(model, requestedSize, true));
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return Task.Run<IImagePreviewDataModel>(() => FindEqualOrLesser(model, requestedSize, false));
        }

        public Task<IImagePreviewDataModel> GetOriginalPreviewAsync(PreviewSizeEnum previewSize, CancellationToken cancellationToken)
        {
            var model = _mainContainer.SelectedModel;
            return Task.Run<IImagePreviewDataModel>(() =>
            {
                var preview = model != null && !cancellationToken.IsCancellationRequested ? GetPreview(model, previewSize, null) : null;
                return preview != null ? new ImagePreviewDataModel(model.Guid, preview, previewSize, null, false) : null;
            }, cancellationToken);
        }

        public void EnqueueUpdateColorContext(IPreviewImage preview, Action<IPreviewImage> updated)
        {
            UpdateColorContextAsync(preview, updated).DontAwaitLogError();
        }

        public async Task<string> GetImageBase64FromPreviewAsync(IDAMImageModel model, CancellationToken cancellationToken = default)
        {
            return model == null ? string.Empty : await GetBase64PreviewAsync(Base64PreviewSize, model, false, cancellationToken) ?? string.Empty;
        }

        public Task<IImagePreviewDataModel> GetPreviewAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken,
            bool isThumbnailRequired = true, bool updateImageSize = true)
        {
            return Task.Run<IImagePreviewDataModel>(() =>
            {
                var preview = model != null && !cancellationToken.IsCancellationRequested ? GetPreview(model, previewSize, model.CurrentState?.Hash) : null;
                return preview != null ? new ImagePreviewDataModel(model.Guid, preview, previewSize, model.CurrentState?.Hash, false) : null;
            }, cancellationToken);
        }

        public Task<string> GetBase64PreviewAsync(PreviewSizeEnum previewSize, IDAMImageModel model, bool isOriginal = false,
            CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                if (model == null || cancellationToken.IsCancellationRequested)
                    return null;

                var stateHash = isOriginal ? null : model.CurrentState?.Hash;
                var bytes = GetCachedBytes(model, previewSize, stateHash, true) ?? GetCachedBytes(model, previewSize, stateHash, false);
                if (bytes == null)
                {
                    using var preview = MakePreview(model, previewSize, stateHash);
                    bytes = preview?.GetBytes();
                }
                return bytes.HasItems() ? Convert.ToBase64String(bytes) : null;
            }, cancellationToken);
        }

        public bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            return model != null && _memoryCache.ContainsInCache(GetPreviewId(model, previewSize, model.CurrentState?.Hash), previewSize);
        }

        public bool IsPreviewInDiskCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            return model != null && TryGetPreviewFilePath(GetPreviewId(model, previewSize, model.CurrentState?.Hash), out var path) && File.Exists(path);
        }

        /// <summary>
        /// The preview from either cache, else made from the file; null when there is none.
        /// </summary>
        private IPreviewImage GetPreview(IDAMImageModel model, PreviewSizeEnum previewSize, string stateHash)
        {
            var bytes = GetCachedBytes(model, previewSize, stateHash, true) ?? GetCachedBytes(model, previewSize, stateHash, false);
            return bytes != null ? _previewImageFactory.CreatePreview(bytes) : MakePreview(model, previewSize, stateHash);
        }

        /// <summary>
        /// The preview made from the image file and kept in both caches; null when the file can't be
        /// read.
        /// </summary>
        private IPreviewImage MakePreview(IDAMImageModel model, PreviewSizeEnum previewSize, string stateHash)
        {
            if (!model.GetIsImageExist())
                return null;

            var pixels = previewSize.GetPixelSize();
            var preview = _previewLoader.GetPreview(model.GetImagePath(), new IntSize(pixels, pixels), false);
            var bytes = preview?.GetBytes();
            if (bytes.HasItems())
            {
                var previewId = GetPreviewId(model, previewSize, stateHash);
                _memoryCache.AddImageToCache(bytes, previewId, previewSize);
                if (TryGetPreviewFilePath(previewId, out var path))
                {
                    using var stream = new MemoryStream(bytes, false);
                    _diskCache.AddImage(stream, path, previewId, model.Guid, previewSize, PriorityEnum.Low);
                }
            }
            return preview;
        }

        /// <summary>
        /// The kept preview's bytes from the memory cache, or from the disk cache (and then kept in
        /// memory too); null when none is kept.
        /// </summary>
        private byte[] GetCachedBytes(IDAMImageModel model, PreviewSizeEnum previewSize, string stateHash, bool fromMemory)
        {
            var previewId = GetPreviewId(model, previewSize, stateHash);
            if (fromMemory)
                return _memoryCache.GetPreview(previewId, previewSize);

            var bytes = TryGetPreviewFilePath(previewId, out var path) ? _diskCache.GetPreviewFromDiskCacheAsync(path, previewId).Result : null;
            if (bytes != null)
            {
                _diskCache.UpdateDatePreviewInDB(previewId);
                _memoryCache.AddImageToCache(bytes, previewId, previewSize);
            }
            return bytes;
        }

        /// <summary>
        /// The kept preview of the size asked for or, failing that, of the next smaller sizes in
        /// turn; null when none is kept.
        /// </summary>
        private ImagePreviewDataModel FindEqualOrLesser(IDAMImageModel model, PreviewSizeEnum previewSize, bool fromMemory)
        {
            if (model == null)
                return null;

            var stateHash = model.CurrentState?.Hash;
            var size = previewSize;
            while (true)
            {
                var bytes = GetCachedBytes(model, size, stateHash, fromMemory);
                if (bytes != null)
                    return new ImagePreviewDataModel(model.Guid, _previewImageFactory.CreatePreview(bytes), size, stateHash, false);
                if (!size.TryGetPrevious(out size))
                    return null;
            }
        }

        /// <summary>
        /// The preview converts itself on the task manager; the callback gets it once converted.
        /// </summary>
        private static async Task UpdateColorContextAsync(IPreviewImage preview, Action<IPreviewImage> updated)
        {
            if (preview != null && !preview.IsDisposed && await preview.UpdateColorContextAsync())
            {
                updated?.Invoke(preview);
            }
        }

        private static string GetPreviewId(IDAMImageModel model, PreviewSizeEnum previewSize, string stateHash)
        {
            return PreviewNameGenerator.GetCachePreviewId(model.Guid, previewSize.GetPixelSize(), stateHash);
        }

        private bool TryGetPreviewFilePath(string previewId, out string path)
        {
            path = _catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder)
                ? PreviewNameGenerator.GetPreviewFilePathById(catalogFolder, previewId)
                : null;
            return path != null;
        }
    }
}
