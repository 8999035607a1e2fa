/*
 * Applies parsed history layers to a live image document through ICommonLayersManager. AddLayer
 * creates an adjustment layer, or an image layer whose texture is loaded from the document cache
 * or through IDeserializeSpecific. SetLayerValues copies each known key of a layer's property-list
 * dictionary onto a layer, and SetLayerMask brings the layer's mask in line with the history.
 * DeleteWasteLayers removes document layers that match no history entry. GetActiveLayer and
 * CheckLayerPos map the history's active position onto document positions. Several methods cast
 * ILayer or ILayout to the concrete Layer to set history IDs, state and flags directly, so they
 * need Layer instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.DataModels.Parameters;
using Common.Core.Exceptions;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.History
{
    internal class LayerParserModel
    {
        /// <summary>
        /// Dictionary keys read from a layer's history node; SetLayerValues switches on the layer
        /// keys below.
        /// </summary>
        private const string HistoryMaskNameString = "HistoryMaskName";

        private const string LayerNameString = "Name";

        private const string LayerEnabledString = "Enabled";

        private const string LayerHiddenString = "Hidden";

        private const string LayerFiltersAmountString = "EffectsAmount";

        private const string LayerOpacityString = "Amount";

        private const string LayerBlendModeString = "BlendModeIdentifier";

        private const string LayerIsBlendModeModifiedString = "BlendModeModified";

        private const string LayerTransformString = "Transform";

        private const string LayerUUIDString = "LayerUUID";

        private const string LayerIdentifierString = "Identifier";

        private readonly ICommonLayersManager _layersManager;

        /// <summary>
        /// Passed to every transform call made from SetLayerValues.
        /// </summary>
        private readonly System.Drawing.Size _preferredStateCanvasSize;

        /// <summary>
        /// Throws on a null manager; the canvas size is stored as given, including an empty size.
        /// </summary>
        public LayerParserModel(ICommonLayersManager layersManager, System.Drawing.Size preferredStateCanvasSize)
        {
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _preferredStateCanvasSize = preferredStateCanvasSize;
        }

        /// <summary>
        /// Adds one history layer after the layer with layerPreviousID. It returns AddLayerError
        /// for a document with no layers and OpenRawIsDisabled for a blocked raw file. It throws
        /// LoadImageException when no image loads, and otherwise returns NoError, even if the
        /// adjustment layer call returned null.
        /// </summary>
        public DocumentErrorsEnum AddLayer<T>(T document, IDeserializeSpecific<T> deserializeSpecific, HistoryLayerInfo historyLayer, uint layerPreviousID, CancellationToken cancellationToken) where T : IImageDocument
        {
            if (document.Layers.Count == 0)
            {
                // For empty document
                return DocumentErrorsEnum.AddLayerError;
            }

            ILayer newLayer = null;

            if (historyLayer.LayerType == LayerTypeEnum.AdjustmentLayer)
            {
                newLayer = _layersManager.AddAdjustmentLayerAfterLayer(document, layerPreviousID, cancellationToken);
                if (newLayer != null)
                {
                    ((Layer)newLayer).SetHistoryId(historyLayer.ID);
                }
            }
            else
            {
                // The path is resolved first through the TexturePath key in the cache, then
                // through the HistoryTextureName resource when that lookup gives nothing.
                string fullPathToFile = string.Empty;
                if (!string.IsNullOrEmpty(historyLayer.TexturePath))
                {
                    fullPathToFile = document.CacheManager.GetPathFileByKey(historyLayer.TexturePath);
                }

                if (string.IsNullOrEmpty(fullPathToFile))
                {
                    fullPathToFile = document.CacheManager.GetFullPathToResource(historyLayer.HistoryTextureName);
                }

                // Checked before loading, so a raw file is never read when raw opening is not
                // permitted.
                if (!ValidateRaw(fullPathToFile))
                {
                    return DocumentErrorsEnum.OpenRawIsDisabled;
                }

                var miplImage = LoadImage(document, deserializeSpecific, fullPathToFile, cancellationToken);
                if (miplImage == null)
                {
                    throw CreateException(fullPathToFile, historyLayer.TexturePath, historyLayer.HistoryTextureName);
                }

                // The new layer gets the history ID, and its file name and full path are passed
                // along for the layer.
                newLayer = _layersManager.AddImageLayerAfterLayer(document, new AddImageLayerParameters(miplImage, Path.GetFileName(fullPathToFile), fullPathToFile, layerPreviousID, historyLayer.ID), cancellationToken);

                // A layer restored from a history texture is marked as having a modified original
                // texture.
                if (!string.IsNullOrEmpty(historyLayer.HistoryTextureName))
                {
                    ((Layer)newLayer).SetLayerOriginalTextureModyfied();
                }
            }

            return DocumentErrorsEnum.NoError;
        }

        /// <summary>
        /// Brings the layer's mask in line with the history node. With no mask name, an existing
        /// mask is cleared and the mask state is reset to Guid.Empty. When the GUID matches the
        /// current MaskState, nothing changes. A different GUID loads the mask bytes from the cache
        /// and records the new state. A name that is not a GUID leaves maskArray null, so an
        /// existing mask is cleared.
        /// </summary>
        public void SetLayerMask<T>(T document, DictionaryNode layerNode, ILayout layer, CancellationToken cancellationToken) where T : IImageDocument
        {
            var maskHistoryName = PListParseHelper.GetValueStringNode(layerNode, HistoryMaskNameString);
            if (string.IsNullOrEmpty(maskHistoryName))
            {
                if (layer.Mask != null)
                {
                    // если не имеется маски в истории но имеется в документе, то устанавливаем маску
                    _layersManager.SetMask(document, layer, null);
                    ((Layer)layer).SetMaskStateFromHistory(Guid.Empty);
                }

                return;
            }

            List<byte> maskArray = null;
            if (Guid.TryParse(Path.GetFileNameWithoutExtension(maskHistoryName), out var guid))
            {
                // Skips the cache lookup and SetMask when the layer already holds this mask state.
                if (!layer.MaskState.Equals(guid))
                {
                    maskArray = document.CacheManager.GetMaskFromResources(guid, cancellationToken);
                }
                else
                {
                    return;
                }

                ((Layer)layer).SetMaskStateFromHistory(guid);
            }

            // Nothing to apply when there is neither a new mask nor a mask to clear.
            if (maskArray == null && layer.Mask == null)
            {
                return;
            }

            _layersManager.SetMask(document, layer, maskArray);
        }

        /// <summary>
        /// Removes document layers that match no history entry by State or HistoryId. Position 0 is
        /// never removed, and neither is position 1 when the first layer is hidden; for [hidden,
        /// base, A, B] the check starts at A. The loop runs over a list copy, so removals do not
        /// shift the positions being visited.
        /// </summary>
        public void DeleteWasteLayers<T>(T document, List<HistoryLayerInfo> historyLayers) where T : IImageDocument
        {
            var layers = document.Layers.ToList();
            var firstProcessedLayerPos = layers.Count > 0 && layers[0].IsHidden ? 2 : 1;
            for (var currentLayerPos = firstProcessedLayerPos; currentLayerPos < layers.Count; currentLayerPos++)
            {
                if (historyLayers.FirstOrDefault(x => x.State == layers[currentLayerPos].State || (x.ID == layers[currentLayerPos].HistoryId)) != null)
                {
                    // Для слоев у которых совпадает идентификатор, но не совпадает State, необходимо перезаписать слой.
                    continue;
                }

                DeleteLayer(document, layers[currentLayerPos]);
            }
        }

        /// <summary>
        /// Maps a history position to a document layer, adding one when the first document layer is
        /// hidden. For layerPos 1 and document [hidden, base, A] the result is A. An out-of-range
        /// position gives the first layer, and a null or empty document gives null.
        /// </summary>
        public ILayer GetActiveLayer<T>(T document, int layerPos) where T : IImageDocument
        {
            ILayer activeLayer = null;

            var startLayerPos = layerPos;
            var documentLayers = document?.Layers.ToList();
            if (documentLayers != null && documentLayers.Any())
            {
                if (documentLayers.First().IsHidden)
                {
                    startLayerPos++;
                }

                activeLayer = documentLayers.First(); // Если ничего не нашлось, выбирается первый
                if (startLayerPos >= 0 && startLayerPos < documentLayers.Count)
                {
                    activeLayer = documentLayers[startLayerPos];
                }
            }

            return activeLayer;
        }

        /// <summary>
        /// Uses layerHistoryPos directly as a document index, with no offset for a hidden first
        /// layer. The current layer is moved to the place of the layer now at that index, and an
        /// out-of-range position is ignored.
        /// </summary>
        public void CheckLayerPos<T>(T document, ILayer currentLayer, int layerHistoryPos) where T : IImageDocument
        {
            var documentLayers = document.Layers.ToList();

            // Если номер текущего слоя из истории не совпадает с позицией текущего слоя из документа, то его перемещаем
            if (documentLayers.IndexOf(currentLayer) != layerHistoryPos &&
                layerHistoryPos < documentLayers.Count && layerHistoryPos >= 0)
            {
                _layersManager.MoveLayer(document, currentLayer.ID, documentLayers[layerHistoryPos].ID);
            }
        }

        /// <summary>
        /// Applies each known key of the layer node, and each value only when it differs from the
        /// layer's current value; unknown keys and Hidden are skipped. Each known key must hold the
        /// node type it is cast to here, or the cast throws. The first layer never takes its name
        /// from the history.
        /// </summary>
        public void SetLayerValues<T>(T document, DictionaryNode layerNode, Layer layer, bool isFirstLayer) where T : IImageDocument
        {
            foreach (var layerData in layerNode)
            {
                switch (layerData.Key)
                {
                    case LayerNameString:
                        var nameValue = ((StringNode)layerData.Value as PNode<string>).Value;
                        if (nameValue != layer.Name && !isFirstLayer)
                        {
                            _layersManager.SetLayerName(document, layer.ID, nameValue);
                        }

                        break;
                    case LayerEnabledString:
                        // The boolean maps to Enabled or Disabled, and the property is set only
                        // when the state actually changes.
                        var layerEnabledValue = ((BooleanNode)layerData.Value as PNode<bool>).Value;

                        if (layerEnabledValue && layer.LayerEnabled != LayerEnabledEnum.Enabled)
                        {
                            layer.LayerEnabled = LayerEnabledEnum.Enabled;
                        }

                        if (!layerEnabledValue && layer.LayerEnabled != LayerEnabledEnum.Disabled)
                        {
                            layer.LayerEnabled = LayerEnabledEnum.Disabled;
                        }

                        break;
                    case LayerHiddenString:
                        break;
                    case LayerFiltersAmountString:
                        var filterEffectsAmountValue = ((RealNode)layerData.Value as PNode<double>).Value;
                        if (filterEffectsAmountValue != layer.FiltersAmount)
                        {
                            _layersManager.SetFiltersAmount(document, layer, filterEffectsAmountValue);
                        }

                        break;
                    case LayerOpacityString:
                        var opacityValue = ((RealNode)layerData.Value as PNode<double>).Value;
                        if (opacityValue != layer.Opacity)
                        {
                            _layersManager.SetLayerOpacity(document, layer.ID, opacityValue);
                        }

                        break;
                    case LayerBlendModeString:
                        // A blend mode that does not parse is ignored and the current mode stays.
                        var blendMode = MiplBlendMode.TryParse(((StringNode)layerData.Value as PNode<string>).Value);
                        if (blendMode != null && blendMode.Value != layer.BlendMode)
                        {
                            _layersManager.SetLayerBlendMode(document, layer.ID, blendMode.Value);
                        }

                        break;
                    case LayerIsBlendModeModifiedString:
                        var layerIsBlendModeModifiedValue = ((BooleanNode)layerData.Value as PNode<bool>).Value;
                        if (layerIsBlendModeModifiedValue != layer.IsBlendModeChanged)
                        {
                            layer.IsBlendModeChanged = layerIsBlendModeModifiedValue;
                        }

                        break;
                    case LayerTransformString:
                        // Склеиваем матрицу трансформации заново
                        var transformNode = (DictionaryNode)layerData.Value;
                        // Starting from identity means any matrix key missing from the node keeps
                        // its identity value.
                        var matrix = System.Windows.Media.Matrix.Identity;
                        foreach (var transformData in transformNode)
                        {
                            switch (transformData.Key)
                            {
                                case "m11":
                                    matrix.M11 = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                                case "m12":
                                    // The history key m12 fills M21 and m21 fills M12, so the
                                    // stored terms are placed transposed in the WPF matrix.
                                    matrix.M21 = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                                case "m21":
                                    matrix.M12 = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                                case "m22":
                                    matrix.M22 = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                                case "tX":
                                    matrix.OffsetX = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                                case "tY":
                                    matrix.OffsetY = ((RealNode)transformData.Value as PNode<double>).Value;
                                    break;
                            }
                        }

                        // The transform is flagged as coming from the document, and the original
                        // layer is flagged so the preferred canvas size can be applied to it.
                        var setTransformMatrixParameters = new SetTransformMatrixParameters
                        {
                            LayerID = layer.ID,
                            Matrix = matrix,
                            IsOriginalLayer = isFirstLayer,
                            TransformFromDoc = true,
                            PreferredCanvasSize = _preferredStateCanvasSize
                        };
                        _layersManager.SetTransformMatrixFromDocument(document, setTransformMatrixParameters);
                        break;
                    case LayerUUIDString:
                        // The as-cast gives null for a non-string node, so TryParse fails and the
                        // history ID stays unchanged.
                        var uniqueLayerIdStringNode = (layerData.Value as StringNode)?.Value;
                        if (Guid.TryParse(uniqueLayerIdStringNode, out var uniqueLayerID))
                        {
                            layer.SetHistoryId(uniqueLayerID);
                        }

                        break;
                    case LayerIdentifierString:
                        var layerStateKeyString = (layerData.Value as StringNode)?.Value;
                        if (Guid.TryParse(layerStateKeyString, out var layerStateKey))
                        {
                            layer.SetStateFromHistory(layerStateKey);
                        }

                        break;
                }
            }
        }

        // Заготовка для восстановления состояния библиотек из истории
        private void SetLayerIsPresetChange(ILayer layer, bool isPresetChanged)
        {
            ((Layer)layer).IsPresetChanged = isPresetChanged;
        }

        // Заготовка для восстановления состояния библиотек из истории - 2
        private void SetLayerIsWorkspaceChanged(ILayer layer, bool isWorkspaceChanged)
        {
            ((Layer)layer).IsWorkspaceChanged = isWorkspaceChanged;
        }

        // Заготовка для восстановления состояния библиотек из истории - 3
        private void SetLayerWorkspaceIdentifier(ILayer layer, string workspaceIdentifier)
        {
            ((Layer)layer).SetWorkspaceId(workspaceIdentifier);
        }

        private void DeleteLayer<T>(T document, ILayer currentLayer) where T : IImageDocument
        {
            _layersManager.RemoveLayer(document, currentLayer.ID);
        }

        /// <summary>
        /// Compressed data found in the document cache takes priority; only when it is missing is
        /// the file loaded through deserializeSpecific.
        /// </summary>
        private IMiplImage LoadImage<T>(T document, IDeserializeSpecific<T> deserializeSpecific, string fileName, CancellationToken cancellationToken) where T : IImageDocument
        {
            var contentFromResources = document.CacheManager.GetCompressData(fileName, cancellationToken);
            if (contentFromResources == null)
            {
                return deserializeSpecific.LoadImage(fileName, cancellationToken);
            }
            else
            {
                return new MiplImage(contentFromResources);
            }
        }

        /// <summary>
        /// Rejects a file only when raw opening is not permitted and the lowercased extension is a
        /// raw type; a path with no extension passes.
        /// </summary>
        private bool ValidateRaw(string pathToFile)
        {
            var extension = Path.GetExtension(pathToFile);
            if (!ApplicationHelper.Instance.IsEnabled(PermissionEnum.OpenRaw))
            {
                if (ImageFileTypes.IsRawExtension(extension?.ToLower()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The message records both history names alongside the resolved path, so a failed load
        /// shows which lookup was used.
        /// </summary>
        private LoadImageException CreateException(string fileName, string texturePath, string historyTextureName)
        {
            return new LoadImageException(fileName, $"TexturePath = {texturePath}, HistoryTextureName = {historyTextureName}");
        }
    }
}
