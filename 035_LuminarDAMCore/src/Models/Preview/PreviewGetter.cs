/*
 * Supplies previews for catalog images. It tries an in-memory cache first, then an on-disk cache
 * under the current catalog folder, and finally builds the preview from the image file. Cache
 * entries are keyed by the image guid, the pixel size mapped from the requested size enum, and the
 * current edit state's hash, so each edit state of an image caches separately. A preview built
 * from file is written to both caches, and a disk hit is copied into memory before it is read
 * back. Edited states are rendered by loading a base MIPL image and handing it to a
 * PreviewProcessor. Callers get results either as return values or through the parameters'
 * PreviewAction callback.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

using Common.Core;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Models;
using Common.Core.Models.Document;
using Common.Core.Models.Document.Transform;
using Common.Core.Models.History;
using Common.Core.Scripts.Profile;
using Common.Core.Scripting;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Image;
using Common.Native.Models;

using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Infrastructure.Interfaces;

using MiplWrapper;

using Prism.Events;

using Unity;

namespace Luminar.DAM.Core.Models.Preview
{
    public class PreviewGetter : IPreviewGetter
    {
        /// <summary>
        /// Set by Unity property injection after construction, so neither property can be used
        /// inside the constructor.
        /// </summary>
        [Dependency]
        public IPreviewImageFactory PreviewImageFactory { get; private set; }
        [Dependency]
        public PreviewContext PreviewContext { get; private set; }

        private readonly IImageSizeCalculator _imageSizeCalculator;
        private const PriorityEnum PrioritySaveToDisk = PriorityEnum.Low;
        private readonly ICacheManager _cacheManager;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly IPreviewDiskCacheManager _previewDiskCacheManager;
        private readonly IPreviewMemoryCache _previewMemoryCache;
        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly IFiltersGroupFactory _filtersGroupFactory;
        private readonly IPreviewLoader _previewLoader;
        private readonly IFiltersInfo _filtersInfo;
        private readonly IWorkspacesList _workspacesList;
        private readonly IResultFactory _factory;
        private readonly IEventAggregator _eventAggregator;

        [InjectionConstructor]
        public PreviewGetter(
            ICacheManager cacheManager,
            IDAMCatalogPathsProvider catalogPathsProvider,
            IPreviewLoader previewLoader,
            IFiltersInfo filtersInfo,
            IWorkspacesList workspacesList,
            IPreviewMemoryCache previewMemoryCache,
            IPreviewDiskCacheManager previewDiskCache,
            IResultFactory factory,
            IFiltersGroupFactory filtersGroupFactory,
            IHistoryStateLoader historyStateLoader,
            IImageSizeCalculator imageSizeCalculator,
            IEventAggregator eventAggregator)
        {
            // Every collaborator except the event aggregator is null-checked here; the aggregator
            // is stored as given and passed on to each PreviewProcessor.
            _imageSizeCalculator = imageSizeCalculator.OrThrowIfNull(nameof(imageSizeCalculator));
            _historyStateLoader = historyStateLoader.OrThrowIfNull(nameof(historyStateLoader));
            _filtersGroupFactory = filtersGroupFactory.OrThrowIfNull(nameof(filtersGroupFactory));
            _cacheManager = cacheManager.OrThrowIfNull(nameof(cacheManager));
            _catalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _previewLoader = previewLoader.OrThrowIfNull(nameof(previewLoader));
            _filtersInfo = filtersInfo.OrThrowIfNull(nameof(filtersInfo));
            _workspacesList = workspacesList.OrThrowIfNull(nameof(workspacesList));
            _previewMemoryCache = previewMemoryCache.OrThrowIfNull(nameof(previewMemoryCache));
            _previewDiskCacheManager = previewDiskCache.OrThrowIfNull(nameof(previewDiskCache));
            _factory = factory.OrThrowIfNull(nameof(factory));
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns false for a null model. Otherwise it checks only the entry for the model's
        /// current state hash, so a cached preview of an older edit state does not count.
        /// </summary>
        public bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            var hasPreview = false;

            if (model != null)
            {
                var cachePreviewSize = PreviewContext.GetPreviewSize(previewSize);
                var previewId = PreviewNameGenerator.GetCachePreviewId(model.Guid, cachePreviewSize, model.CurrentState?.Hash);
                hasPreview = _previewMemoryCache.ContainsInCache(previewId, previewSize);
            }

            return hasPreview;
        }

        /// <summary>
        /// The original is read from the file at the preview's size; the current edit state goes
        /// through the caches, else its history is replayed on the preview.
        /// </summary>
        public System.Windows.Media.ImageSource GetImagePreview(IDAMImageModel imageModel, PreviewSizeEnum size, CancellationToken cancellationToken, bool originalState = true)
        {
            // A null model or an already cancelled token yields null before any file or cache is
            // touched.
            if (imageModel == null || cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // The original state skips both caches: the source file is decoded straight at the
            // processing size, and nothing is cached.
            if (originalState)
            {
                return _previewLoader.GetPreview(imageModel.GetImagePath(), GetPreviewProcessingSize(imageModel, PreviewContext.GetPreviewSize(size)));
            }

            var parameters = new ImageGetPreviewParameters(imageModel, size);
            // The async chain runs on a pool thread and this call blocks until it finishes, so its
            // awaits do not resume on the caller's context. A null preview gives a null source.
            return Task.Run(() => GetPreviewAsync(parameters, cancellationToken)).GetAwaiter().GetResult()?.Source;
        }

        /// <summary>
        /// Loads the file directly at the given size without consulting or filling any cache.
        /// </summary>
        public BitmapSource GetBitmap(string path, IntSize size)
        {
            return _previewLoader.GetPreview(path, size, false)?.Source;
        }

        public void CleanDiskCache()
        {
            _previewDiskCacheManager.CleanOldPreviews();
        }

        /// <summary>
        /// The memory cache is not consulted. A disk hit is promoted into memory, and
        /// TryGetPreviewFromDiskCacheAsync invokes the callback itself. The file is read only on a
        /// disk miss, because of the short-circuit &amp;&amp;, and that read fills both caches.
        /// </summary>
        public async Task LoadPreviewToMemoryCacheAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters?.Model == null)
            {
                return;
            }

            if (!await TryGetPreviewFromDiskCacheAsync(parameters)
                && TryGetPreviewFromFile(parameters, cancellationToken, out var imagePreviewData))
            {
                parameters.PreviewAction?.Invoke(imagePreviewData);
            }
        }

        /// <summary>
        /// Tries the requested size and then recurses through TryGetPrevious until a hit or no
        /// smaller size remains. For example, a miss at the requested size followed by a hit at the
        /// previous size returns a model that carries that previous size. The force-update flag is
        /// always false, and a null getter gives null.
        /// </summary>
        private async Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize,
            Func<ImageGetPreviewParameters, string, Task<IPreviewImage>> cacheGetter)
        {
            var previewId = PreviewNameGenerator.GetCachePreviewId(model.Guid, PreviewContext.GetPreviewSize(requestedSize), model.CurrentState?.Hash);
            var parameters = new ImageGetPreviewParameters(model, requestedSize);
            var preview = (cacheGetter != null) ? await cacheGetter(parameters, previewId) : null;
            if (preview != null)
            {
                return new ImagePreviewDataModel(model.Guid, preview, requestedSize, model.CurrentState?.Hash, false);
            }

            if (requestedSize.TryGetPrevious(out var previousSize))
            {
                return await GetEqualOrLesserPreviewFromCacheAsync(model, previousSize, cacheGetter);
            }

            return null;
        }

        /// <summary>
        /// Reads only the cached preview file for the current state hash. There is no fallback to
        /// the source image, and a cancelled token leaves the result null.
        /// </summary>
        public MiplWrapper.IMiplImage GetMiplImagePreview(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken)
        {
            MiplWrapper.IMiplImage miplImg = null;

            var cachePreviewSize = PreviewContext.GetPreviewSize(previewSize);

            var size = GetPreviewProcessingSize(model, cachePreviewSize);
            if (!cancellationToken.IsCancellationRequested)
            {
                miplImg = GetPreviewCurrentMiplImage(model, size, cachePreviewSize).GetData();
            }
            return miplImg;
        }

        /// <summary>
        /// Load preview for image from memory cache, falling back to smaller preview sizes
        /// </summary>
        /// <param name="model">image datamodel</param>
        /// <param name="requestedSize">requested image preview size</param>
        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return GetEqualOrLesserPreviewFromCacheAsync(model, requestedSize, GetPreviewFromMemoryCacheAsync);
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return GetEqualOrLesserPreviewFromCacheAsync(model, requestedSize, GetPreviewFromDiskCacheAsync);
        }

        /// <summary>
        /// Try to get preview following cache levels: memory cache -> disk cache -> preview file
        /// </summary>
        /// <returns>Preview if found, otherwise null</returns>
        public async Task<IPreviewImage> GetPreviewAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            // With IsForceUpdate set, both caches are skipped and the preview is rebuilt from
            // file, which also overwrites the cache entries for this id.
            var previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);

            if (!parameters.IsForceUpdate)
            {
                var imagePreview = await GetPreviewFromMemoryCacheAsync(parameters, previewId);
                if (imagePreview != null)
                {
                    return imagePreview;
                }

                imagePreview = await GetPreviewFromDiskCacheAsync(parameters, previewId);
                if (imagePreview != null)
                {
                    return imagePreview;
                }
            }

            // When the source is missing, the token is cancelled, or the build fails, the memory
            // cache is searched again from the requested size downward. The disk cache is not
            // searched here.
            if (!TryGetPreviewFromFile(parameters, cancellationToken, out var imagePreviewData))
            {
                imagePreviewData = await GetEqualOrLesserPreviewFromMemoryCacheAsync(parameters.Model, parameters.PreviewSize);
            }

            return imagePreviewData?.Preview;
        }

        /// <summary>
        /// Unlike GetPreviewAsync, results are delivered only through PreviewAction. A cache hit
        /// returns early because the Try… helper has already invoked the callback.
        /// </summary>
        public async Task UpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters?.Model == null)
            {
                return;
            }

            if (!parameters.IsForceUpdate)
            {
                if (await TryGetPreviewFromMemoryCacheAsync(parameters))
                {
                    return;
                }

                if (await TryGetPreviewFromDiskCacheAsync(parameters))
                {
                    return;
                }
            }

            // If the file route fails, smaller sizes are searched in the disk cache. Any hit there
            // is also copied into the memory cache.
            if (!TryGetPreviewFromFile(parameters, cancellationToken, out var imagePreviewData))
            {
                imagePreviewData = await GetEqualOrLesserPreviewFromDiskCacheAsync(parameters.Model, parameters.PreviewSize);
            }

            if (imagePreviewData != null)
            {
                parameters.PreviewAction?.Invoke(imagePreviewData);
            }
        }

        /// <summary>
        /// Takes raw encoded bytes, which the memory cache stores per id and size.
        /// </summary>
        private void AddPreviewToMemoryCache(byte[] preview, string previewId, PreviewSizeEnum previewSize)
        {
            _previewMemoryCache.AddImageToCache(preview, previewId, previewSize);
        }

        /// <summary>
        /// Does nothing without a current catalog folder. After each add, CleanOldPreviews runs on
        /// the disk cache.
        /// </summary>
        private void AddPreviewToDiskCache(IPreviewImage preview, string previewId, string imageGuid, PreviewSizeEnum previewSize)
        {
            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
            {
                var previewFilePath = PreviewNameGenerator.GetPreviewFilePathById(catalogFolder, previewId);
                _previewDiskCacheManager.AddImage(preview.Source, previewFilePath, previewId, imageGuid, previewSize, PriorityEnum.Low);

                CleanDiskCache();
            }
        }

        /// <summary>
        /// Runs synchronously and wraps its result in a completed task. Each hit decodes a new
        /// preview object from the stored bytes.
        /// </summary>
        private Task<IPreviewImage> GetPreviewFromMemoryCacheAsync(ImageGetPreviewParameters parameters, string previewId)
        {
            var bitmapCacheOption = GetBitmapCacheOptionBySize(parameters.PreviewSize);
            var byteArray = _previewMemoryCache.GetPreview(previewId, parameters.PreviewSize);
            IPreviewImage preview = null;
            if (byteArray != null)
            {
                preview = PreviewImageFactory.CreatePreview(byteArray);
            }

            return Task.FromResult(preview);
        }

        /// <summary>
        /// Builds the same id as GetPreviewId. On a hit, the callback gets the requested size and
        /// the caller's IsForceUpdate flag.
        /// </summary>
        public async Task<bool> TryGetPreviewFromMemoryCacheAsync(ImageGetPreviewParameters parameters)
        {
            var cachePreviewSize = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            var previewId = PreviewNameGenerator.GetCachePreviewId(parameters.Model.Guid, cachePreviewSize, parameters.Model.CurrentState?.Hash);
            var imagePreview = await GetPreviewFromMemoryCacheAsync(parameters, previewId);
            if (imagePreview != null)
            {
                var preview = new ImagePreviewDataModel(parameters.Model.Guid, imagePreview, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                parameters.PreviewAction?.Invoke(preview);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A disk hit is first stored in the memory cache. The result is whatever the memory cache
        /// returns for that id afterwards, so both levels end up holding the same bytes.
        /// </summary>
        private async Task<IPreviewImage> GetPreviewFromDiskCacheAsync(ImageGetPreviewParameters parameters, string previewId)
        {
            IPreviewImage result = null;

            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
            {
                var previewFilePath = PreviewNameGenerator.GetPreviewFilePathById(catalogFolder, previewId);
                var cachedPreview = await _previewDiskCacheManager.GetPreviewFromDiskCacheAsync(previewFilePath, previewId);
                if (cachedPreview != null)
                {
                    AddPreviewToMemoryCache(cachedPreview, previewId, parameters.PreviewSize);

                    result = await GetPreviewFromMemoryCacheAsync(parameters, previewId);
                }
            }

            return result;
        }

        public async Task<bool> TryGetPreviewFromDiskCacheAsync(ImageGetPreviewParameters parameters)
        {
            var previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);
            var imagePreview = await GetPreviewFromDiskCacheAsync(parameters, previewId);
            if (imagePreview != null)
            {
                var preview = new ImagePreviewDataModel(parameters.Model.Guid, imagePreview, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                parameters.PreviewAction?.Invoke(preview);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null or original state decodes the source at the processing size. Any other state
        /// replays its edits via GetCurrentStatePreview.
        /// </summary>
        private IPreviewImage GetPreviewFromFile(ImageGetPreviewParameters parameters, string previewId, CancellationToken cancellationToken)
        {
            IPreviewImage preview;
            if (parameters.Model.CurrentState != null && !parameters.Model.CurrentState.IsOriginal)
            {
                preview = GetCurrentStatePreview(parameters, cancellationToken);
            }
            else
            {
                var cachePreviewSize = PreviewContext.GetPreviewSize(parameters.PreviewSize);
                var previewResizeDimension = GetPreviewProcessingSize(parameters.Model, cachePreviewSize);

                preview = PreviewImageFactory.CreatePreview(_previewLoader.GetPreview(parameters.Model.GetImagePath(), previewResizeDimension));
            }

            // Both caches are filled only when the built preview yields a non-empty byte array, so
            // an empty render is returned but never cached.
            if (preview != null)
            {
                var previewBytes = preview.GetBytes();
                if (previewBytes.HasItems())
                {
                    AddPreviewToMemoryCache(previewBytes, previewId, parameters.PreviewSize);
                    AddPreviewToDiskCache(preview, previewId, parameters.Model.Guid, parameters.PreviewSize);
                    preview.UpdateColorContextAsync();
                }
            }

            return preview;
        }

        /// <summary>
        /// Requires the source image to exist and the token to be uncancelled; otherwise
        /// previewData stays null and false is returned.
        /// </summary>
        private bool TryGetPreviewFromFile(ImageGetPreviewParameters parameters, CancellationToken cancellationToken, out IImagePreviewDataModel previewData)
        {
            previewData = null;
            if (parameters.Model.GetIsImageExist() && !cancellationToken.IsCancellationRequested)
            {
                var previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);
                var preview = GetPreviewFromFile(parameters, previewId, cancellationToken);
                if (preview != null)
                {
                    previewData = new ImagePreviewDataModel(parameters.Model.Guid, preview, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A new PreviewProcessor is created on each call. The document built from the base image
        /// is disposed once the edited preview has been rendered.
        /// </summary>
        private IPreviewImage GetCurrentStatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            var cachePreviewSize = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            var size = GetPreviewProcessingSize(parameters.Model, cachePreviewSize);
            var previewProcessor = new PreviewProcessor(
                    _previewLoader,
                    _filtersInfo,
                    _workspacesList,
                    _filtersGroupFactory,
                    _historyStateLoader,
                    _imageSizeCalculator,
                    PreviewImageFactory,
                    _eventAggregator);

            var mimg = GetPreviewMiplImage(parameters.Model, size, cachePreviewSize).GetData();

            IPreviewImage result;

            if (mimg != null)
            {
                using (var document = previewProcessor.CreatePreviewDocument(_cacheManager, mimg, parameters.Model.Guid, cancellationToken))
                {
                    result = GetEditedPreview(document, parameters, previewProcessor);
                }
            }
            else
            {
                // No base image could be loaded, either from the cached original preview or from
                // the source, so nothing is rendered.
                return null;
            }

            return result;
        }


        /// <summary>
        /// Looks only for the preview file of the current state hash. Without a catalog folder or
        /// that file, the result is returned unset.
        /// </summary>
        private IResult<IMiplImage> GetPreviewCurrentMiplImage(IDAMImageModel model, Size previewSize, int baseSize)
        {
            IResult<IMiplImage> result = _factory.CreateResult<IMiplImage>();
            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
            {
                var filePath = PreviewNameGenerator.GetPreviewFilePath(catalogFolder, model.Guid, baseSize, model.CurrentState?.Hash);
                if (File.Exists(filePath))
                {
                    var res = _previewLoader.GetThumbnail(
                        filePath,
                        previewSize,
                        ImageOpenFlagWrapper.Preview);
                    result.SetResult(res);
               
                }
            }

            return result;
        }

        /// <summary>
        /// Prefers the cached preview of the unedited image (empty hash) and falls back to the
        /// source file.
        /// </summary>
        private IResult<IMiplImage> GetPreviewMiplImage(IDAMImageModel model, Size previewSize, int baseSize)
        {
            IResult<IMiplImage> result = _factory.CreateResult<IMiplImage>();
            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
            {
                var filePath = PreviewNameGenerator.GetPreviewFilePath(catalogFolder, model.Guid, baseSize, string.Empty);
                var imagePath = model.GetImagePath();
                var pathToLoad = File.Exists(filePath) ? filePath : imagePath;
                if (File.Exists(pathToLoad))
                {
                    var res = _previewLoader.GetThumbnail(
                        pathToLoad,
                        previewSize,
                        ImageOpenFlagWrapper.Preview);

                    // A cached file that exists but fails to decode is retried from the source
                    // image, provided the source still exists.
                    if (res == null && pathToLoad == filePath && File.Exists(imagePath))
                    {
                        res = _previewLoader.GetThumbnail(
                            imagePath,
                            previewSize,
                            ImageOpenFlagWrapper.Preview);
                    }

                    result.SetResult(res);
                }
            }          
            return result;
        }

        /// <summary>
        /// Records use of the current-state preview id in the disk cache's database before the
        /// processor renders the document.
        /// </summary>
        private IPreviewImage GetEditedPreview(PreviewImageDocument document, ImageGetPreviewParameters parameters, PreviewProcessor processor)
        {
            var cachePreviewSize = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            var previewId = PreviewNameGenerator.GetCachePreviewId(parameters.Model.Guid, cachePreviewSize, parameters.Model.CurrentState?.Hash);
            _previewDiskCacheManager.UpdateDatePreviewInDB(previewId);

            return processor.GetEditedPreview(document, parameters);
        }

        /// <summary>
        /// Chooses the decode size so that the height, after any crop, reaches baseSize. Example: a
        /// 6000×4000 image with baseSize 1000 gives scale 0.25 and a size of 1500×1000. With a
        /// 3000×2000 crop, scaleFactor is 4000/2000 = 2, giving 3000×2000, so the cropped region
        /// ends up 1000 high.
        /// </summary>
        private Size GetPreviewProcessingSize(IDAMImageModel model, int baseSize)
        {
            double scale = baseSize / (double)model.Height;
            double scaleFactor = 1;
            if (CropHelper.TryGetSize(model.CurrentState?.CropInfo, out var cropSize))
            {
                if (cropSize.Width != model.Width || cropSize.Height != model.Height)
                {
                    scaleFactor = model.Height / (double)cropSize.Height;
                }
            }

            // Each dimension is truncated to int and capped at the model's own size. For example,
            // baseSize 5000 on a 4000-high image would give scale 1.25, so the result is capped at
            // 6000×4000.
            return new Size(Math.Min((int)(model.Width * scale * scaleFactor), model.Width), Math.Min((int)(model.Height * scale * scaleFactor), model.Height));
        }

        /// <summary>
        /// Uses the same formula as the inline id builders elsewhere in this class, so all cache
        /// lookups and writes agree on the key.
        /// </summary>
        private string GetPreviewId(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            return PreviewNameGenerator.GetCachePreviewId(model.Guid, PreviewContext.GetPreviewSize(previewSize), model.CurrentState?.Hash);
        }

        /// <summary>
        /// Returns OnLoad for every size.
        /// </summary>
        private BitmapCacheOption GetBitmapCacheOptionBySize(PreviewSizeEnum previewSize)
        {
            return BitmapCacheOption.OnLoad;
        }
    }
}
