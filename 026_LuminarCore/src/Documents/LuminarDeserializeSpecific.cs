/*
 * Resolves effect nodes and loads source images so saved documents and plugin handoffs can be
 * rebuilt as Luminar image documents. Both initial-load methods follow the same path: map the
 * original image path to a file through the document's cache manager, open it through LoadImage,
 * build image info through the shared image loader, then pass everything to the document's
 * LoadImageFromDocumentAsync. LoadImage returns an image only when the loader reports success and
 * the image is either not raw or the plugin permission is enabled. Failures never throw out of the
 * try blocks; they come back as a failed result with the exception attached.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Resources;
using Common.Core.Storages;
using Common.Core.Storages.Settings;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Luminar.Core.Models.History;
using MiplWrapper;
using PListNet.Nodes;

namespace Luminar.Core.Documents
{
    public class LuminarDeserializeSpecific : IDeserializeSpecific<ILuminarImageDocument>
    {
        private readonly IImageLoader _imageLoader;

        public LuminarDeserializeSpecific(IImageLoader imageLoader)
        {
            // The loader is required because every image open and image-info build in this class
            // goes through it.
            _imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
        }

        public FilterType DeserializeFilterIdentifier(string filterIdentifier)
        {
            return filterIdentifier.ToFilterType();
        }

        /// <summary>
        /// Looks up the effect by its identifier and, if it is absent, retries once with the raw or
        /// non-raw counterpart name. For example, a request for "MIPLWhiteBalanceEffect" that finds
        /// nothing is retried as "MIPLRawWhiteBalanceEffect". The result can still be null if
        /// neither name is present.
        /// </summary>
        public DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific)
        {
            var effectNode = PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier",
                effectName);
            if (effectNode is null)
            {
                var possibleOtherEffectName = GetPossibleOtherEffectName(effectName);
                effectNode = PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier",
                    possibleOtherEffectName);
            }
            return effectNode;
        }

        /// <summary>
        /// Maps each of the four known effect identifiers to its raw or non-raw pair in both
        /// directions. Any other name yields an empty string.
        /// </summary>
        private static string GetPossibleOtherEffectName(string effectName)
        {
            switch (effectName)
            {
                case "MIPLWhiteBalanceEffect":
                    return "MIPLRawWhiteBalanceEffect";
                case "MIPLDevelopCommonEffectID":
                    return "MIPLRawDevelopCommonEffectID";
                case "MIPLRawWhiteBalanceEffect":
                    return "MIPLWhiteBalanceEffect";
                case "MIPLRawDevelopCommonEffectID":
                    return "MIPLDevelopCommonEffectID";
            }

            return string.Empty;
        }

        public IMiplImage LoadImage(string fileName, string imageGuid, CancellationToken cancellationToken,
            long loaderId = -1)
        {
            return LoadImage(fileName, imageGuid, Size.Empty, cancellationToken, false, false, true, loaderId);
        }

        public IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1)
        {
            return LoadImage(fileName, string.Empty, Size.Empty, cancellationToken, false, false, true, loaderId);
        }

        public async Task<ILoadDocumentResult<ILuminarImageDocument>> LoadInitialAsync(DictionaryNode node,
            ILuminarImageDocument document, string documentName, IRenderManager renderManager,
            CancellationToken cancellationToken, long loaderId = -1)
        {
            var originalImagePath = PListParseHelper.GetValueStringNode(node, "MPOriginalImagePath");
            var imagePath = document.CacheManager.GetPathFileByKey(originalImagePath);

            // Starts as a failure, so a null image leaves UNKNOWN_ERROR with no exception
            // attached.
            var result = new LuminarLoadDocumentResult(false, DocumentErrorsEnum.UNKNOWN_ERROR, string.Empty, null);

            try
            {
                var image = LoadImage(imagePath, cancellationToken, loaderId);
                if (image != null)
                {
                    var imageInfo = CreateImageInfo(image, imagePath, cancellationToken);
                    // The document's file, not the image file, supplies the FileInfo that the
                    // document later takes its Name from.
                    var fileInfo = new System.IO.FileInfo(documentName);
                    await document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo,
                        fileInfo);

                    result = new LuminarLoadDocumentResult(true, DocumentErrorsEnum.NO_ERROR, errorInfo: string.Empty,
                        document: document);
                }
            }catch (Exception exc)
            {
                Log.Warning(exc);
                // The warning is logged and the exception travels back inside the failed result
                // instead of being rethrown.
                result.Exception = exc;
            }
            
            return result;
        }

        public async Task<ILoadDocumentResult<ILuminarImageDocument>> LoadInitialPluginSmartAsync(
            ILuminarImageDocument document, IRenderManager renderManager, CancellationToken cancellationToken,
            string originalImagePath, string originalImageName, long loaderId = -1)
        {
            var result = new LuminarLoadDocumentResult(false, DocumentErrorsEnum.UNKNOWN_ERROR, string.Empty, null);
            // The plugin's original image is first copied into the document cache, and the cached
            // copy is what gets opened. This call is outside the try, so its failures propagate.
            var imagePath = document.CacheManager.AddInitialImageFileToCache(originalImagePath);

            try
            {
                var image = LoadImage(imagePath, cancellationToken, loaderId);
                if (image != null)
                {
                    var imageInfo = CreateImageInfo(image, imagePath, cancellationToken);
                    // With no separate document file in this path, the image's own FileInfo stands
                    // in as the document info.
                    await document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo,
                        imageInfo.FileInfo);

                    result = new LuminarLoadDocumentResult(true, DocumentErrorsEnum.NO_ERROR, errorInfo: string.Empty,
                        document: document);
                }
            }catch (Exception exc)
            {
                Log.Warning(exc);
                result.Exception = exc;
            }
            

            return result;
        }

        public Common.Core.DataModels.ImageInfo CreateImageInfo(IMiplImage image, string path,
            CancellationToken token)
        {
            return _imageLoader.CreateImageInfo(image, path, token);
        }

        /// <summary>
        /// Returns null unless both checks pass. An IR_OK raw image with PstlPluginPermission
        /// disabled returns null; the same image with the permission enabled, or any IR_OK non-raw
        /// image, is returned.
        /// </summary>
        public IMiplImage LoadImage(string path, string imageGuid, Size size,
            CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false,
            bool isFastRawPreview = false, long loaderId = -1)
        {
            IMiplImage image = null;
            var isPermissionEnabled = ApplicationHelper.Instance.IsEnabled(PermissionEnum.PstlPluginPermission);
            var imageResult = _imageLoader.OpenImage(path, Size.Empty, cancellationToken,
                false, false, true, loaderId);
            if (imageResult.LoadResult == MiplReaderErrorCode.IR_OK &&
                (!imageResult.Image.GetIsRaw() || isPermissionEnabled))
            {
                image = imageResult.Image;
            }

            return image;
        }

        /// <summary>
        /// Optional effect data holds a cache key; with a cache manager it is resolved to a file
        /// path, and without one the result is null.
        /// </summary>
        public string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData)
        {
            if (cacheManager is null)
            {
                return null;
            }

            return cacheManager.GetPathFileByKey(optionalData);
        }

        /// <summary>
        /// Always returns Size.Empty; this implementation supplies no canvas dimensions.
        /// </summary>
        public Size GetCanvasSize()
        {
            return Size.Empty;
        }
    }
}
