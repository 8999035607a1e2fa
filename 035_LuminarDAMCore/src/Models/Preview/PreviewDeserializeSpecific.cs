using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.Document;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Common;
using MiplWrapper;
using PListNet.Nodes;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// What reading an image's history step needs from a preview document: filters and effects are named as in the
    /// editor's documents, the step's canvas is the size of the image the step was recorded on, and the images of
    /// added layers are read at the preview's size.
    /// </summary>
    internal class PreviewDeserializeSpecific : IDeserializeSpecific<PreviewImageDocument>
    {
        private readonly IPreviewLoader _previewLoader;
        private readonly Size _canvasSize;
        private readonly Size _previewSize;

        public PreviewDeserializeSpecific(IPreviewLoader previewLoader, Size canvasSize, Size previewSize)
        {
            _previewLoader = previewLoader.OrThrowIfNull(nameof(previewLoader));
            _canvasSize = canvasSize;
            _previewSize = previewSize;
        }

        public FilterType DeserializeFilterIdentifier(string filterIdentifier)
        {
            return filterIdentifier.ToFilterType();
        }

        public DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific)
        {
            return PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier", effectName);
        }

        public string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData)
        {
            return cacheManager?.GetPathFileByKey(optionalData);
        }

        public IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return _previewLoader.GetThumbnail(fileName, _previewSize, ImageOpenFlagWrapper.Preview);
        }

        public Size GetCanvasSize()
        {
            return _canvasSize;
        }

        /// <summary>
        /// A preview document is made over the preview image the preview processor hands it; it is never read from
        /// a document file.
        /// </summary>
        public Task<ILoadDocumentResult<PreviewImageDocument>> LoadInitialAsync(DictionaryNode node, PreviewImageDocument document,
            string documentName, IRenderManager renderManager, CancellationToken cancellationToken, long loaderId = -1)
        {
            throw new NotSupportedException();
        }

        public Task<ILoadDocumentResult<PreviewImageDocument>> LoadInitialPluginSmartAsync(PreviewImageDocument document,
            IRenderManager renderManager, CancellationToken cancellationToken, string originalImagePath, string originalImageName,
            long loaderId = -1)
        {
            throw new NotSupportedException();
        }
    }
}
