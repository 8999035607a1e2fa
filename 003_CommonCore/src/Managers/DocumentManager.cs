/*
 * Saves and loads image documents through each document's CacheManager. Saving first serializes
 * the document into its cache directory, then zips that directory into the target file. Loading
 * extracts the archive into the cache, then passes the document to a deserializer. The document's
 * name and save checkpoint change only after success, so a failed save or load leaves them as they
 * were. DeserializeDocument extracts with a cache manager supplied by the caller and parses
 * document info without loading a full document.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.Document;
using Common.Infrastructure.Enums;

namespace Common.Core.Managers
{
    public class DocumentManager : IDocumentManager
    {
        public DocumentManager()
        {
        }

        #region Implementation of IDocumentManager

        public bool SaveDocument(string pathToDocument, IImageDocument document)
        {
            // Saves with the original image included.
            return SaveDocument(pathToDocument, document, true);
        }

        public bool SaveDocumentPluginSmart(string pathToDocument, IImageDocument document)
        {
            // The same save, but with saveOriginalImage set to false.
            return SaveDocument(pathToDocument, document, false);
        }

        public async Task<ILoadDocumentResult<T>> LoadDocument<T>(
            string path,
            T document,
            ILoadDocumentResultFactory<T> factory,
            IDeserializeSpecific<T> deserializeSpecific,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {

            // Any extraction failure is reported as ErrorPath with a default document, and nothing
            // is deserialized.
            if (!document.CacheManager.LoadDocumentFile(path))
            {
                return factory.CreateResult(
                    false,
                    DocumentErrorsEnum.ErrorPath,
                    string.Empty,
                    default(T));
            }

            var deserializer = new DeserializeDocument();
            // Only the file name, not the full path, is passed to the deserializer and later
            // becomes the document name.
            var docName = Path.GetFileName(path);

            var res = await deserializer.LoadDocumentAsync(
                document,
                deserializeSpecific,
                docName,
                factory,
                renderManager,
                layersManager,
                uiController,
                cancellationToken);
            if (res.IsSuccess)
            {
                // Sets the save checkpoint to the state just loaded, and names the document after
                // the archive file.
                document.SetSaveCheckPoint();
                document.Name = docName;
            }
            return res;
        }

        public async Task<ILoadDocumentResult<T>> LoadDocumentPluginSmart<T>(
            string path,
            T document,
            ILoadDocumentResultFactory<T> factory,
            IDeserializeSpecific<T> deserializeSpecific,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController,
            CancellationToken cancellationToken,
            string originalImagePath,
            string originalImageName)
            where T : IImageDocument
        {

            if (!document.CacheManager.LoadDocumentFile(path))
            {
                return factory.CreateResult(
                    false,
                    DocumentErrorsEnum.ErrorPath,
                    string.Empty,
                    default(T));
            }

            var deserializer = new DeserializeDocument();
            // Unlike LoadDocument, no document name is passed to the deserializer; the original
            // image path and name are passed through instead.
            var res = await deserializer.LoadDocumentPluginSmartAsync(
                document,
                deserializeSpecific,
                factory,
                renderManager,
                layersManager,
                uiController,
                cancellationToken,
                originalImagePath,
                originalImageName);
            if (res.IsSuccess)
            {
                document.SetSaveCheckPoint();
                document.Name = Path.GetFileName(path);
            }
            return res;
        }

        public IDeserializeDocumentResult DeserializeDocument<T>(string path, ICacheManager cacheManager,
            IDocumentInfoFactory<T> infoFactory) where T : IDocumentInfo
        {
            // With the base CacheManager, this clears and refills that manager's own document
            // directory before parsing.
            if (!cacheManager.LoadDocumentFile(path))
            {
                return new DeserializeDocumentResult(DocumentErrorsEnum.ErrorPath, string.Empty);
            }

            var deserializer = new ImageDocumentParser();
            return deserializer.DeserializeDocument(cacheManager, infoFactory);
        }

        #endregion

        private static bool SaveDocument(string pathToDocument, IImageDocument document, bool saveOriginalImage)
        {
            var serializer = new SerializeDocument(document);
            // Serialization must succeed first, because the archive is built from whatever the
            // cache directory holds at this point.
            if (!serializer.SaveDocument(true, saveOriginalImage))
            {
                return false;
            }

            if (!document.CacheManager.SaveDocumentFile(pathToDocument))
            {
                return false;
            }
            // Name and checkpoint are updated only after the archive has been written; the name is
            // the file-name part of pathToDocument.
            document.Name = Path.GetFileName(pathToDocument);
            document.SetSaveCheckPoint();
            return true;
        }
    }
}
