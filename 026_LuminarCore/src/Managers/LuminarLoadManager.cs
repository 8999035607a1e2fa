/*
 * Carries out loading, saving and unpacking of documents by handing each call to the given
 * IDocumentManager. For loads it adds a new LuminarLoadDocumentResultFactory, which wraps the
 * outcome, and the document's own cancellation token. The async save and unpack methods schedule
 * their synchronous counterparts on the ITaskManager at low priority and return the scheduled
 * task. It also picks, from a set of file paths, the one to open as a document or as a preset
 * pack, giving the plugin's smart object document first place.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Luminar.Core.Managers
{
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Core.DataModels;
    using Common.Core.Interfaces;
    using Common.Core.Interfaces.History;
    using Common.Core.Models.History;
    using Common.Core.Services;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Models;
    using Documents;
    using Luminar.Core.Containers;
    using Luminar.Core.Models.History;
    using MiplWrapper;
    using Common.Plugin;

    public class LuminarLoadManager : ILoadManager<ILuminarImageDocument>
    {
        /// <summary>
        /// The document must not be null, because its CancellationToken is read to pass to the
        /// manager.
        /// </summary>
        public virtual Task<ILoadDocumentResult<ILuminarImageDocument>> LoadDocument(string fileName,
            IDocumentManager documentManager, 
            ILuminarImageDocument document,
            IDeserializeSpecific<ILuminarImageDocument> deserializeSpecific,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController)
        {
            return documentManager.LoadDocument(
                fileName,
                document,
                new LuminarLoadDocumentResultFactory(),
                deserializeSpecific,
                renderManager,
                layersManager,
                uiController,
                document.CancellationToken);
        }

        /// <summary>
        /// Same as LoadDocument, plus the original image path and name, which are passed after the
        /// token.
        /// </summary>
        public virtual Task<ILoadDocumentResult<ILuminarImageDocument>> LoadDocumentPluginSmart(string fileName, 
            IDocumentManager documentManager, 
            ILuminarImageDocument document, 
            IDeserializeSpecific<ILuminarImageDocument> deserializeSpecific, 
            IRenderManager renderManager, 
            ILayersManager layersManager, 
            IUIController uiController, 
            string originalImagePath, 
            string originalImageName)
        {
            return documentManager.LoadDocumentPluginSmart(
                fileName,
                document,
                new LuminarLoadDocumentResultFactory(),
                deserializeSpecific,
                renderManager,
                layersManager,
                uiController,
                document.CancellationToken,
                originalImagePath,
                originalImageName);
        }

        /// <summary>
        /// The save runs later as a low-priority task; the returned task yields the bool from
        /// SaveDocument.
        /// </summary>
        public Task<bool> SaveDocumentAsync(IDocumentManager documentManager,
            ITaskManager taskManager,
            ILuminarImageDocument document,
            string fileName)
        {
            return taskManager.ScheduleAsync(() => SaveDocument(documentManager, 
                    document,
                    fileName),
                PriorityEnum.Low);
        }

        public bool SaveDocument(IDocumentManager documentManager,
            ILuminarImageDocument document,
            string fileName)
        {
            return documentManager.SaveDocument(fileName, document);
        }

        public IDeserializeDocumentResult UnpackDocument<U>(string path,
            IDocumentManager documentManager,
            ICacheManager cacheManager,
            IDocumentInfoFactory<U> infoFactory)
            where U : IDocumentInfo
        {
            return documentManager.DeserializeDocument(path, cacheManager,
                infoFactory);
        }

        public Task<IDeserializeDocumentResult> UnpackDocumentAsync<U>(string path,
            IDocumentManager documentManager,
            ITaskManager taskManager,
            ICacheManager cacheManager,
            IDocumentInfoFactory<U> infoFactory)
            where U : IDocumentInfo
        {
            return taskManager.ScheduleAsync(() => UnpackDocument(path,
                    documentManager,
                    cacheManager,
                    infoFactory),
                PriorityEnum.Low);
        }

        /// <summary>
        /// The loading path depends on isNewDocument: true goes through LoadImageAsync and false
        /// through LoadImageFromDocumentAsync. Both receive imageInfo.FileInfo, and the returned
        /// task is the load's own.
        /// </summary>
        public Task InitDocumentWithImageAsync(ILuminarImageDocument document,
            IRenderManager renderManager,
            IMiplImage image,
            ImageInfo imageInfo,
            bool isNewDocument,
            CancellationToken token)
        {
            // Stored for both branches, before either load starts.
            document.ImageStorage.SetImageInfo(imageInfo);
            if (isNewDocument)
            {
                return document.LoadImageAsync(renderManager,
                    token,
                    image,
                    imageInfo,
                    imageInfo.FileInfo);
            }

            return document.LoadImageFromDocumentAsync(
                renderManager,
                token,
                image,
                imageInfo,
                imageInfo.FileInfo
            );
        }

        /// <summary>
        /// The smart object document path wins only when it is non-empty, names an existing file,
        /// and that file has more than zero bytes. Otherwise the first path passing
        /// CheckLoadingFileDocument is returned, or null if none passes. For example, with an
        /// existing but zero-byte smart object file and the paths a.jpg then a document file, the
        /// document file is returned.
        /// </summary>
        public virtual string GetLoadingFileDocument(IEnumerable<string> filesPath)
        {
            return
                (!string.IsNullOrEmpty(PluginManager.Instance.SmartObjectDocumentPath) && File.Exists(PluginManager.Instance.SmartObjectDocumentPath) && new FileInfo(PluginManager.Instance.SmartObjectDocumentPath).Length > 0) ?
                PluginManager.Instance.SmartObjectDocumentPath :
                filesPath.FirstOrDefault(CheckLoadingFileDocument);
        }

        /// <summary>
        /// Keeps the input order and returns an empty list when no path matches.
        /// </summary>
        public virtual List<string> GetLoadingFilesDocument(IEnumerable<string> filesPath)
        {
            return filesPath.Where(CheckLoadingFileDocument).ToList();
        }

        /// <summary>
        /// Null and empty paths are rejected first. string.EndsWith with a string argument compares
        /// case-sensitively, so a name whose extension differs only in letter case does not match.
        /// </summary>
        public virtual bool CheckLoadingFileDocument(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) &&
                   filePath.EndsWith(LuminarContainer.DocumentExtension);
        }

        /// <summary>
        /// Null entries are skipped before EndsWith is called; null is returned when no path
        /// matches.
        /// </summary>
        public string GetLoadingFilePresetPack(IEnumerable<string> filesPath)
        {
            return filesPath.FirstOrDefault(x =>
                x != null && x.EndsWith(LuminarContainer.PresetPackExtension));
        }
    }
}
