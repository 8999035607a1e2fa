/*
 * Describes the document save and load calls. Saves are synchronous and report their outcome as a
 * bool. Loads are asynchronous and generic over any IImageDocument type. They take a result
 * factory, a deserializer, the render, layers and UI collaborators and a cancellation token.
 * Deserializing is a separate synchronous call that returns a result object.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces.History;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Saves, loads and unpacks documents.
    /// </summary>
    public interface IDocumentManager
    {
        bool SaveDocument(string pathToDocument, IImageDocument document);

        bool SaveDocumentPluginSmart(string pathToDocument, IImageDocument document);

        Task<ILoadDocumentResult<T>> LoadDocument<T>(string path, T document, ILoadDocumentResultFactory<T> factory, IDeserializeSpecific<T> deserializeSpecific, IRenderManager renderManager, ILayersManager layersManager, IUIController uiController, CancellationToken cancellationToken) where T : IImageDocument;

        /// <summary>
        /// Takes the same arguments as LoadDocument, plus two more strings after the cancellation
        /// token, so callers pass them after it.
        /// </summary>
        Task<ILoadDocumentResult<T>> LoadDocumentPluginSmart<T>(string path, T document, ILoadDocumentResultFactory<T> factory, IDeserializeSpecific<T> deserializeSpecific, IRenderManager renderManager, ILayersManager layersManager, IUIController uiController, CancellationToken cancellationToken, string originalImagePath, string originalImageName) where T : IImageDocument;

        /// <summary>
        /// Here T is constrained to IDocumentInfo rather than IImageDocument, and the call is
        /// synchronous with no cancellation token.
        /// </summary>
        IDeserializeDocumentResult DeserializeDocument<T>(string path, ICacheManager cacheManager, IDocumentInfoFactory<T> infoFactory) where T : IDocumentInfo;
    }
}
