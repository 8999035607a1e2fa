/*
 * Converts between a property-list history dictionary and a ParsedDocumentState, in both
 * directions. Deserialize reads the active layer index, orientation, crop, an optional hidden
 * initial layer and the Layers array into one flat list of HistoryLayerInfo. Serialize does the
 * reverse: a hidden first layer goes under InitialLayerDictionary and the rest go under Layers.
 * Each HistoryLayerInfo keeps the DictionaryNode it was read from, and serialization writes back
 * into that same node. The first entry of the Layers array is treated as the original layer; its
 * canvas size takes precedence over the crop image size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Common.Core.DataModels.History;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Core.Models.HistoryStep;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Document;
using Common.Infrastructure.Logics;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.History
{
    public static class HistoryLayersParser
    {
        /// <summary>
        /// Key names shared by the reading and writing paths, so a layer node written here can be
        /// read back by GetHistoryLayerInfo.
        /// </summary>
        private const string HistoryMaskNameString = "HistoryMaskName";

        private const string TexturePathString = "TexturePath";

        private const string HistoryTextureNameString = "HistoryTextureName";

        public static ParsedDocumentState Deserialize(DictionaryNode rootNode)
        {
            return ParseState(rootNode);
        }

        /// <summary>
        /// Returns the crop dictionary on its own as well as inside the root, so callers can use it
        /// directly; it is null when the state has no crop adjustment.
        /// </summary>
        public static (DictionaryNode rootNode, DictionaryNode cropDescription) Serialize(ParsedDocumentState parsedDocumentState, Size imageSize)
        {
            var rootNode = new DictionaryNode();

            rootNode.Add("ActiveLayerIndex", new IntegerNode(parsedDocumentState.CurrentLayerPos));
            rootNode.Add("CreationInfo", SerializeVersion());
            if (parsedDocumentState.Layers != null)
            {
                // A hidden first layer goes under InitialLayerDictionary only; Layers holds the
                // layers after it, as ActiveLayerIndex counts them.
                var initialLayer = SerializeInitialLayer(parsedDocumentState);
                if (initialLayer != null)
                {
                    rootNode.Add("InitialLayerDictionary", initialLayer);
                }

                var layersNode = new ArrayNode();
                // Skips the hidden layer that was already written, so for Layers [hidden, A, B]
                // the result is InitialLayerDictionary = hidden and Layers = [A, B].
                foreach (var layerInfo in parsedDocumentState.Layers.Skip(initialLayer != null ? 1 : 0))
                {
                    layersNode.Add(SerializeLayer(layerInfo));
                }

                rootNode.Add("Layers", layersNode);
            }

            // imageSize is needed here because the crop location is converted against the full
            // image size.
            var cropDescription = SerializeCropDescription(parsedDocumentState.CropAdjustment, imageSize);
            if (cropDescription != null)
            {
                rootNode.Add("CropDescription", cropDescription);
            }

            // The default orientation yields null, so the key is written only for a non-default
            // orientation.
            var imageOrientation = SerializeImageOrientation(parsedDocumentState.ImageOrientation);
            if (imageOrientation != null)
            {
                rootNode.Add("kMPHistoryDictionaryOrientationKey", imageOrientation);
            }

            return (rootNode, cropDescription);
        }

        private static ParsedDocumentState ParseState(DictionaryNode rootNode)
        {
            var historyComon = new StateParserModel();

            var parsedDocumentState = new ParsedDocumentState();
            parsedDocumentState.ImageOrientation = historyComon.GetImageOrientation(rootNode);
            parsedDocumentState.CropAdjustment = historyComon.GetCropDescription(rootNode);
            // The stored value is read as a long and narrowed to int.
            parsedDocumentState.CurrentLayerPos = (int)PListParseHelper.GetValueLongNode(rootNode, "ActiveLayerIndex");

            var tempHistoryLayers = new List<HistoryLayerInfo>();
            var initialLayer = PListParseHelper.GetDictionaryNode(rootNode, "InitialLayerDictionary");
            // A visible InitialLayerDictionary is ignored, which matches Serialize writing that
            // key only for a hidden first layer.
            if (initialLayer != null && PListParseHelper.GetValueBooleanNode(initialLayer, "Hidden"))
            {
                tempHistoryLayers.Add(GetHistoryLayerInfo(parsedDocumentState, initialLayer, false));
            }

            var layers = PListParseHelper.GetArrayNode(rootNode, "Layers");
            if (layers != null)
            {
                for (var currentLayerPos = 0; currentLayerPos < layers.Count; currentLayerPos++)
                {
                    var layerNode = layers[currentLayerPos] as DictionaryNode;
                    // Position 0 of the Layers array is the original layer even when a hidden
                    // initial layer was added first, so for [hidden, L0, L1] the original layer is
                    // L0.
                    bool isOriginalLayer = currentLayerPos == 0;
                    tempHistoryLayers.Add(GetHistoryLayerInfo(parsedDocumentState, layerNode, isOriginalLayer));
                }
            }

            // Each GetHistoryLayerInfo call for the original layer sets PreferredStateCanvasSize,
            // so the loop must finish before the crop image size choice that follows. With an
            // empty Layers array that size stays empty and the crop image size from the root is
            // used instead.
            parsedDocumentState.Layers = tempHistoryLayers;

            // В новом формате истории cropDescription.imageSize.Height/Width осуществляет пережатие текстур до ставшего актуальным документа, 
            // что приводит к потере полезной информации (раньше пережатия не происходило)
            parsedDocumentState.PreferredCropImageSize = parsedDocumentState.PreferredStateCanvasSize.IsEmpty ? historyComon.GetCropImageSize(rootNode) : parsedDocumentState.PreferredStateCanvasSize;

            return parsedDocumentState;
        }

        /// <summary>
        /// Keeps a reference to layerNode so that SerializeLayer can later add keys to this same
        /// dictionary.
        /// </summary>
        private static HistoryLayerInfo GetHistoryLayerInfo(ParsedDocumentState parsedDocumentState, DictionaryNode layerNode, bool isOriginalLayer = false)
        {
            var layerInfo = new HistoryLayerInfo();

            layerInfo.Node = layerNode;

            layerInfo.TexturePath = PListParseHelper.GetValueStringNode(layerNode, TexturePathString);
            layerInfo.HistoryTextureName = PListParseHelper.GetValueStringNode(layerNode, HistoryTextureNameString);

            // A layer with neither a texture path nor a history texture name counts as an
            // adjustment layer, except the original layer, which is always an image layer.
            layerInfo.LayerType = string.IsNullOrEmpty(layerInfo.TexturePath) && string.IsNullOrEmpty(layerInfo.HistoryTextureName) && !isOriginalLayer ? Infrastructure.Enums.LayerTypeEnum.AdjustmentLayer : Infrastructure.Enums.LayerTypeEnum.ImageLayer;

            var preferredCanvasSizeString = PListParseHelper.GetValueStringNode(layerNode, "PreferredCanvasSize");
            // Only the original layer's PreferredCanvasSize is read; the same key on other layers
            // is ignored.
            if (isOriginalLayer)
            {
                parsedDocumentState.PreferredStateCanvasSize = CommonHelper.ParseSizeFromString(preferredCanvasSizeString);
            }

            var maskHistoryName = PListParseHelper.GetValueStringNode(layerNode, HistoryMaskNameString);
            // The mask name is a file name whose base part is a GUID, for example "<guid>.ext". A
            // name that does not parse as a GUID leaves MaskGuid at its default.
            if (!string.IsNullOrEmpty(maskHistoryName) && Guid.TryParse(Path.GetFileNameWithoutExtension(maskHistoryName), out var maskGuid))
            {
                layerInfo.MaskGuid = maskGuid;
            }

            // LayerUUID sets the layer's ID and Identifier sets its State; an unparsable value
            // leaves that property at its default.
            if (Guid.TryParse(PListParseHelper.GetValueStringNode(layerNode, "LayerUUID"), out var uniqueIdentifier))
            {
                layerInfo.ID = uniqueIdentifier;
            }

            if (Guid.TryParse(PListParseHelper.GetValueStringNode(layerNode, "Identifier"), out var uniqueState))
            {
                layerInfo.State = uniqueState;
            }

            return layerInfo;
        }

        /// <summary>
        /// Returns a node only when the first layer is hidden; otherwise it returns null and
        /// Serialize writes every layer into Layers.
        /// </summary>
        private static DictionaryNode SerializeInitialLayer(ParsedDocumentState parsedDocumentState)
        {
            if (parsedDocumentState == null)
            {
                throw new ArgumentNullException(nameof(parsedDocumentState));
            }

            var initialLayer = parsedDocumentState.Layers?.FirstOrDefault();
            if (initialLayer != null && initialLayer.IsHidden)
            {
                return SerializeLayer(initialLayer, true);
            }

            return null;
        }

        private static IntegerNode SerializeImageOrientation(ImageOrientationEnum imageOrientation)
        {
            if (imageOrientation == ImageOrientationEnum.Default0)
            {
                return null;
            }

            return new IntegerNode((int)imageOrientation);
        }

        /// <summary>
        /// Rotation and position go through CropDataConverter. Aspect ratio and guides are always
        /// written as 0, and the sizes come from the crop size and from imageSize.
        /// </summary>
        private static DictionaryNode SerializeCropDescription(ICropAdjustment cropAdjustment, Size imageSize)
        {
            if (cropAdjustment == null)
            {
                return null;
            }

            var angle = CropDataConverter.AngleConvertToDocument(cropAdjustment.CropAngle);
            var point = CropDataConverter.CropLocationToDocument(cropAdjustment.CropAngle, cropAdjustment.CropLocation, imageSize, cropAdjustment.CropSize);

            return new DictionaryNode
            {
                { "aspectRatioHeight", new RealNode(0) },
                { "aspectRatioWidht", new RealNode(0) },
                { "cropRectHeight", new RealNode(cropAdjustment.CropSize.Height) },
                { "cropRectWidht", new RealNode(cropAdjustment.CropSize.Width) },
                { "cropRectX", new RealNode(point.X) },
                { "cropRectY", new RealNode(point.Y) },
                { "guidesType", new RealNode(0) },
                { "imageSizeHeight", new RealNode(imageSize.Height) },
                { "imageSizeWidht", new RealNode(imageSize.Width) },
                { "rotation", new RealNode(angle) }
            };
        }

        private static DictionaryNode SerializeVersion()
        {
            var appVersion = ApplicationHelper.Instance.AppInfo.AppVersion;

            var result = new DictionaryNode
            {
                { "Build", new RealNode(appVersion.Revision) },
                { "Platform", new StringNode("Win") },
                { "Version", new StringNode($"{appVersion.Major}.{appVersion.Minor}.{appVersion.Build}") },
            };

            return result;
        }

        /// <summary>
        /// Returns layerInfo.Node itself after adding to it, so serialization changes the node kept
        /// from parsing. Each key is added only if it is absent, so a value already in the node is
        /// kept. The initial layer never gets a TexturePath key.
        /// </summary>
        private static DictionaryNode SerializeLayer(HistoryLayerInfo layerInfo, bool isInitialLayer = false)
        {
            var layerNode = layerInfo.Node;
            var historyMaskName = layerInfo.MaskGuid.ToString();
            if (!string.IsNullOrEmpty(historyMaskName) && !layerNode.ContainsKey(HistoryMaskNameString))
            {
                layerNode.Add(HistoryMaskNameString, new StringNode(historyMaskName));
            }

            if (!string.IsNullOrEmpty(layerInfo.TexturePath) && !isInitialLayer && !layerNode.ContainsKey(TexturePathString))
            {
                layerNode.Add(TexturePathString, new StringNode(layerInfo.TexturePath));
            }

            if (!string.IsNullOrEmpty(layerInfo.HistoryTextureName) && !layerNode.ContainsKey(HistoryTextureNameString))
            {
                layerNode.Add(HistoryTextureNameString, new StringNode(layerInfo.HistoryTextureName));
            }

            return layerNode;
        }
    }
}
