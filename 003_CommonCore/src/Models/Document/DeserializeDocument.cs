/*
 * Opens a document whose main file sits in its cache manager's folder. ReadRoot parses that file,
 * registers each cached texture listed in its history dictionary and fills the document info. The
 * kind-specific loader then loads the initial image, either from the document itself or, in the
 * plugin variant, from a given original image path. SetActiveStepAsync last looks up the history
 * step at the saved level and applies it through SetHistoryStepDocumentModel while the UI
 * controller is in step-change mode. Every outcome is built by the factory, and a root that cannot
 * be read gives ParseError with no document.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.Document
{
    /// <summary>
    /// Opens a document that its cache manager has unpacked: registers the files it carries, loads
    /// its original image through the document's kind, and restores the history step it was saved
    /// at.
    /// </summary>
    internal class DeserializeDocument
    {
        /// <summary>
        /// The kind-specific loader gets the parsed root and the document's name to load the
        /// initial image from.
        /// </summary>
        public async Task<ILoadDocumentResult<T>> LoadDocumentAsync<T>(
            T document,
            IDeserializeSpecific<T> deserializeSpecific,
            string documentName,
            ILoadDocumentResultFactory<T> factory,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            var root = ReadRoot(document);
            if (root == null)
            {
                // An unreadable main file ends the load before the kind-specific loader is called.
                return factory.CreateResult(false, DocumentErrorsEnum.ParseError, string.Empty, default(T));
            }

            var initial = await deserializeSpecific.LoadInitialAsync(root, document, documentName, renderManager, cancellationToken);
            return await SetActiveStepAsync(document, deserializeSpecific, root, initial, factory, renderManager, layersManager, uiController, cancellationToken);
        }

        /// <summary>
        /// The root is still read here so that cached textures are registered and the saved step is
        /// restored, but the initial image comes from the given original path and name rather than
        /// from the root.
        /// </summary>
        public async Task<ILoadDocumentResult<T>> LoadDocumentPluginSmartAsync<T>(
            T document,
            IDeserializeSpecific<T> deserializeSpecific,
            ILoadDocumentResultFactory<T> factory,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController,
            CancellationToken cancellationToken,
            string originalImagePath,
            string originalImageName)
            where T : IImageDocument
        {
            var root = ReadRoot(document);
            if (root == null)
            {
                return factory.CreateResult(false, DocumentErrorsEnum.ParseError, string.Empty, default(T));
            }

            var initial = await deserializeSpecific.LoadInitialPluginSmartAsync(document, renderManager, cancellationToken, originalImagePath, originalImageName);
            return await SetActiveStepAsync(document, deserializeSpecific, root, initial, factory, renderManager, layersManager, uiController, cancellationToken);
        }

        /// <summary>
        /// The document's root list, with the files it carries registered in the cache and its
        /// information read; null when the document cannot be read.
        /// </summary>
        private static DictionaryNode ReadRoot<T>(T document) where T : IImageDocument
        {
            // Null when the main file cannot be read as a property list.
            var root = PListHelper.GetRootNodeFromFile(document.CacheManager.MainFileDocumentPath);
            if (root == null)
            {
                return null;
            }

            var history = PListParseHelper.GetDictionaryNode(root, "MPHistoryDict");
            // A missing history or texture dictionary is iterated as an empty one, so nothing is
            // registered; an entry whose value is not a string is registered with a null name.
            foreach (KeyValuePair<string, PNode> cached in PListParseHelper.GetDictionaryNode(history, "cachedTexturesDict") ?? new DictionaryNode())
            {
                document.CacheManager.AddLoadingCacheName(cached.Key, (cached.Value as StringNode)?.Value);
            }

            // The document info is filled before any loader runs, because ReadRoot always runs
            // first.
            DocumentInfoParseHelper.SetDocumentInfo(root, document.DocumentInfo);
            return root;
        }

        private static async Task<ILoadDocumentResult<T>> SetActiveStepAsync<T>(
            T document,
            IDeserializeSpecific<T> deserializeSpecific,
            DictionaryNode root,
            ILoadDocumentResult<T> initial,
            ILoadDocumentResultFactory<T> factory,
            IRenderManager renderManager,
            ILayersManager layersManager,
            IUIController uiController,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            // A failed initial result is passed back unchanged, and a null one is replaced by a
            // ParseError result.
            if (initial == null || !initial.IsSuccess)
            {
                return initial ?? factory.CreateResult(false, DocumentErrorsEnum.ParseError, string.Empty, default(T));
            }

            var history = PListParseHelper.GetDictionaryNode(root, "MPHistoryDict");
            var steps = PListParseHelper.GetArrayNode(history, "historyDicts");
            var index = (int)PListParseHelper.GetValueLongNode(history, "currentLevelOfHistory");
            // With no step array, or a saved level outside it (level 2 with two steps), the
            // document stays at its initial state and the initial result is returned.
            if (steps == null || index < 0 || index >= steps.Count)
            {
                return initial;
            }

            // The step's uuid is mapped by the cache manager to the file that holds that step.
            var stepId = PListParseHelper.GetValueStringNode(steps[index] as DictionaryNode, "uuid");
            var stepPath = document.CacheManager.GetNameHistoryStepFile(stepId);
            // Start and Stop are paired through finally, so the UI leaves step-change mode even
            // when SetStep throws or is cancelled.
            uiController.StartHistoryStepChange();
            DocumentErrorsEnum error;
            try
            {
                var model = new SetHistoryStepDocumentModel(uiController, renderManager, layersManager);
                error = await model.SetStep(document, deserializeSpecific, stepPath, cancellationToken);
            }
            finally
            {
                uiController.StopHistoryStepChange();
            }

            // Success only when SetStep reports NoError; the document is carried in the result
            // either way.
            return factory.CreateResult(error == DocumentErrorsEnum.NoError, error, string.Empty, document);
        }
    }
}
