/*
 * Reads an image document's main plist into a DeserializeDocumentResult. DeserializeDocument
 * checks its arguments and loads the root dictionary from the cache manager's main document path.
 * ParseDocument registers the cached texture names with the cache manager, builds document info
 * through the factory, reads the active history index and the original image path, and turns the
 * history array into HistoryStepInfo objects. Before each later step's plist is scanned by
 * CachedFilesParseHelper for its cached files, DocumentStatesValidator rewrites it. Any failure
 * other than cancellation yields a result that holds only ParseError.
 */
using Common.Core.DataModels.History;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.HistoryStep;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;
using System;
using System.Collections.Generic;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Common.Core.Models.Document
{
    internal class ImageDocumentParser
    {
        /// <summary>
        /// Translated whenever a parser is created, while FirstStepName is translated once for the
        /// type.
        /// </summary>
        public readonly string LoadDocumentStepName = "Load document".Translate();

        public static readonly string FirstStepName = "Original Image".Translate();

        internal IDeserializeDocumentResult DeserializeDocument<T>(ICacheManager cacheManager, IDocumentInfoFactory<T> infoFactory) where T : IDocumentInfo
        {
            if (cacheManager == null)
            {
                throw new ArgumentNullException("cacheManager");
            }

            if (infoFactory == null)
            {
                throw new ArgumentNullException("infoFactory");
            }

            DictionaryNode rootNode = PListHelper.GetRootNodeFromFile(cacheManager.MainFileDocumentPath);

            return ParseDocument(rootNode, cacheManager, infoFactory);
        }

        private IDeserializeDocumentResult ParseDocument<T>(DictionaryNode rootNode, ICacheManager cacheManager, IDocumentInfoFactory<T> infoFactory) where T : IDocumentInfo
        {
            try
            {
                PListParseHelper.GetValueBooleanNode(rootNode, "MPdeleteOrigResources");

                DictionaryNode historyNode = PListParseHelper.GetDictionaryNode(rootNode, "MPHistoryDict");
                // Registers the cached names before the image path and the step files are resolved
                // through the same cache manager.
                CreateCachedResourcesCollection(cacheManager, historyNode);

                T documentInfo = infoFactory.CreateDocumentInfo(rootNode);

                // The long stored in the plist is narrowed to int for the result.
                int activeStepIndex = (int)PListParseHelper.GetValueLongNode(historyNode, "currentLevelOfHistory");

                string imageName = PListParseHelper.GetValueStringNode(rootNode, "MPOriginalImagePath");
                string imagePath = cacheManager.GetPathFileByKey(imageName);

                List<HistoryStepInfo> historySteps = ParseHistorySteps(cacheManager, historyNode, imagePath);

                return new DeserializeDocumentResult(DocumentErrorsEnum.NoError, string.Empty)
                {
                    DocumentInfo = documentInfo,
                    ActiveHistoryStepIndex = activeStepIndex,
                    ImagePath = imagePath,
                    HistorySteps = historySteps,
                    CacheManager = cacheManager
                };
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                return new DeserializeDocumentResult(DocumentErrorsEnum.ParseError, string.Empty);
            }
        }

        private void CreateCachedResourcesCollection(ICacheManager cacheManager, DictionaryNode node)
        {
            DictionaryNode cachedResourcesDict = PListParseHelper.GetDictionaryNode(node, "cachedTexturesDict");

            if (cachedResourcesDict == null)
            {
                return;
            }

            foreach (KeyValuePair<string, PNode> keyValuePair in cachedResourcesDict)
            {
                // A value that is not a string node makes the cast yield null and the read throw,
                // and ParseDocument reports this as ParseError.
                cacheManager.AddLoadingCacheName(keyValuePair.Key, ((keyValuePair.Value as StringNode).Value));
            }
        }

        private List<HistoryStepInfo> ParseHistorySteps(ICacheManager cacheManager, DictionaryNode historyNode, string imagePath)
        {
            ArrayNode historyArrayNode = PListParseHelper.GetArrayNode(historyNode, "historyDicts");
            return GetHistorySteps(cacheManager, historyArrayNode, imagePath);
        }

        private List<HistoryStepInfo> GetHistorySteps(ICacheManager cacheManager, ArrayNode historyArray, string imagePath)
        {
            var historySteps = new List<HistoryStepInfo>();

            // A missing history array gives an empty step list rather than an error.
            if (historyArray == null)
            {
                return historySteps;
            }

            HistoryStepInfo firstStep = CreateHistoryStepInfoForFirstStep(cacheManager, historyArray, imagePath);

            if (firstStep == null)
            {
                return historySteps;
            }

            historySteps.Add(firstStep);

            // Each step i takes its uuid from entry i but its name, settings, crop and orientation
            // from entry i - 1. With three entries, step 1 is uuid1 named after entry 0's action,
            // step 2 is uuid2 named after entry 1's action, and entry 2's action is not read.
            for (int i = 1; i < historyArray.Count; i++)
            {
                string hash = PListParseHelper.GetValueStringNode(historyArray[i] as DictionaryNode, "uuid");

                string editingToolSettings = PListParseHelper.GetValueStringNode(historyArray[i - 1] as DictionaryNode, "additionalInfo");

                string stepName = PListParseHelper.GetValueStringNode(historyArray[i - 1] as DictionaryNode, "actionName");

                string imageCropDescription = PListHelper.ConvertNodeToString(PListParseHelper.GetDictionaryNode(historyArray[i - 1] as DictionaryNode, "CropDescription"));

                // A new state parser reads the orientation for each step.
                var stateParser = new StateParserModel();

                MiplWrapper.ImageOrientationEnum imageOrientation = stateParser.GetImageOrientation(historyArray[i - 1] as DictionaryNode);

                string stepFileName = cacheManager.GetNameHistoryStepFile(hash);

                // Rewrites the step file before it is scanned, so the HistoryTextureName entries
                // added there are included in the step's cached files.
                DocumentStatesValidator.ValidateStates(cacheManager, stepFileName);

                // Every step shares the same original image path.
                HistoryStepInfo historyStepInfo = new HistoryStepInfo(hash, stepName, editingToolSettings, new ResourcesInfo(imagePath, CachedFilesParseHelper.GetCachedFilesNames(stepFileName, cacheManager)), imageCropDescription, imageOrientation, string.Empty, false);

                historySteps.Add(historyStepInfo);
            }

            return historySteps;
        }

        private HistoryStepInfo CreateHistoryStepInfoForFirstStep(ICacheManager cacheManager, ArrayNode historyArray, string imagePath)
        {
            // A history with a single entry names its only step "Load document"; a longer one
            // names the first step "Original Image".
            string stepName = historyArray.Count == 1 ? LoadDocumentStepName : FirstStepName;

            string firstHash = PListParseHelper.GetValueStringNode(historyArray[0] as DictionaryNode, "uuid");

            string firstStepFileName = cacheManager.GetNameHistoryStepFile(firstHash);

            // The first step is not passed through DocumentStatesValidator. It always gets empty
            // settings, an empty crop description and zero orientation.
            return new HistoryStepInfo(firstHash, stepName, string.Empty, new ResourcesInfo(imagePath, CachedFilesParseHelper.GetCachedFilesNames(firstStepFileName, cacheManager)), string.Empty, ImageOrientationEnum.ImageOrientation0, string.Empty, true);
        }
    }
}
