using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet.Nodes;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// What reading a document needs from its kind of document: how filters, effects and optional
    /// data are named in its files, how images are loaded and the canvas size.
    /// </summary>
    public interface IDeserializeSpecific<T> where T : IImageDocument
    {
        FilterType DeserializeFilterIdentifier(string filterIdentifier);

        DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific);

        string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData);

        IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1);

        Size GetCanvasSize();

        /// <summary>
        /// Loads the document's original image, named in the document's root node, into the
        /// document.
        /// </summary>
        Task<ILoadDocumentResult<T>> LoadInitialAsync(DictionaryNode node, T document, string documentName, IRenderManager renderManager,
            CancellationToken cancellationToken, long loaderId = -1);

        /// <summary>
        /// Loads the original image a host plugin handed over into the document.
        /// </summary>
        Task<ILoadDocumentResult<T>> LoadInitialPluginSmartAsync(T document, IRenderManager renderManager, CancellationToken cancellationToken,
            string originalImagePath, string originalImageName, long loaderId = -1);
    }
}
