/*
 * Supplies the export-document variant of the deserialization hooks and acts as an image loader by
 * forwarding to a wrapped IImageLoader. The LoadImage overloads all end in the full overload. That
 * overload opens the file with Size.Empty and its own fixed flags and returns the image only when
 * the load succeeds and the image is either not RAW or the out-of-sandbox RAW preview permission
 * is enabled. Otherwise it returns null. Effects are located by their "Identifier" entry, optional
 * effect data is resolved as a cache key, and the canvas size is always empty.
 */
using Common.Core.DataModels.History;
using Common.Core.DataModels.History.LayersInfo;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Documents;
using MiplWrapper;
using PListNet.Nodes;
using Common.Infrastructure.Common;

namespace Luminar.DAM.Core.Models
{
    using System.Drawing;
    using System.Threading;
    using Common.Core.DataModels;
    using Common.Core.Storages;

    internal class ExportDeserializeSpecific : IDeserializeSpecific<ExportDocument>, IImageLoader
    {
        private readonly IImageLoader _imageLoader;

        public ExportDeserializeSpecific(IImageLoader imageLoader)
        {
            // A null loader throws at construction, so later calls can use _imageLoader without
            // checks.
            _imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
        }

        public ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token)
        {
            return _imageLoader.CreateImageInfo(image, path, token);
        }

        public IMiplImage LoadImage(string path, string imageGuid, Size size,
            CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            IMiplImage image = null;
            var isRawEligibleOutOfSanbox = ApplicationHelper.IsEnabled(PermissionEnum.PreviewRAWOutOfSANBOX);
            // The size and flags passed here are fixed, whatever arguments the caller supplied.
            var result = _imageLoader.OpenImage(path, imageGuid, Size.Empty, cancellationToken, false, false, true, loaderId);
            // For example, a RAW file that loads with IR_OK is still dropped (null is returned)
            // while PreviewRAWOutOfSANBOX is disabled. A failed load also returns null.
            if (result.LoadResult == MiplReaderErrorCode.IR_OK &&
                (!result.Image.GetIsRaw() || isRawEligibleOutOfSanbox))
            {
                image = result.Image;
            }

            return image;
        }

        public IMiplImage LoadImage(string fileName, string imageGuid, CancellationToken cancellationToken, long loaderId = -1)
        {
            return LoadImage(fileName, imageGuid, Size.Empty, cancellationToken, false, false, true, loaderId);
        }

        public IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1)
        {
            // Uses an empty image Guid when the caller has none.
            return LoadImage(fileName, string.Empty, cancellationToken, loaderId);
        }

        public FilterType DeserializeFilterIdentifier(string filterIdentifier)
        {
            return filterIdentifier.ToFilterType();
        }

        public DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific)
        {
            // Picks the dictionary in the array whose "Identifier" value equals effectName.
            return PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier", effectName);
        }

        public string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData)
        {
            // Optional data is treated as a cache key and turned into the file path stored under
            // it.
            return cacheManager.GetPathFileByKey(optionalData);
        }

        public Size GetCanvasSize()
        {
            return Size.Empty;
        }
    }
}
