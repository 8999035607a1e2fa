/*
 * Builds property lists from the document's current state and writes them into its cache manager's
 * folder. SaveDocument optionally cleans the cache and picks a fresh step id. It then builds the
 * state and its serialized step, writes that step as a binary file, and last writes the XML root,
 * which names that step as the only history entry at level 0 and lists the cached textures. Layer
 * textures and masks met while the layers are built are added to the cache manager's temporary
 * collection, and masks are written to its resources then. CreateHistoryStep and SaveHistoryStep
 * are public so that a single step can be built and written without a root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;
using Common.Core.Storages;
using Common.Infrastructure.Enums;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.Document
{
    /// <summary>
    /// Writes a document into its cache folder as a document file holds it: the root list with the
    /// document's information and history, one history step with the current layers, filters,
    /// masks, crop and orientation, and the images and masks the step needs. The history that is
    /// written is this one step, which the document opens at. The history service writes its steps
    /// through it as well.
    /// </summary>
    internal class SerializeDocument
    {
        private readonly IImageDocument _document;
        /// <summary>
        /// Taken once at construction; a cache manager set on the document later is not used by
        /// this instance.
        /// </summary>
        private readonly ICacheManager _cacheManager;

        public SerializeDocument(IImageDocument document)
        {
            // A null document fails at construction rather than at save time.
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _cacheManager = document.CacheManager;
        }

        /// <summary>
        /// False when the document could not be written.
        /// </summary>
        /// <param name="cleanCache">Drops what an earlier save left in the cache folder first.</param>
        /// <param name="saveOriginalImage">Writes the original image with the document.</param>
        public bool SaveDocument(bool cleanCache, bool saveOriginalImage)
        {
            // Any failure other than cancellation is reported as false. The step file is written
            // before the root, so a failure while building or writing the root leaves the new step
            // file in place.
            try
            {
                if (cleanCache)
                {
                    _cacheManager.CleanCacheBeforeSave();
                }

                // A new id on every save; the root's only history entry uses this id, so opening
                // the document resolves to the file written just below.
                var stepId = Guid.NewGuid().ToString();
                var (state, stepNode, cropDescription) = CreateHistoryStep();
                SaveHistoryStep(stepId, stepNode);
                // The root is written as XML while the step file is binary.
                Save(CreateRoot(stepId, state, cropDescription, saveOriginalImage), _cacheManager.MainFileDocumentPath, PListFormat.Xml);
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that callers see it instead of a plain false.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The document's current state as a history step, with its crop description (null without a crop).
        /// </summary>
        public (ParsedDocumentState State, DictionaryNode Step, DictionaryNode CropDescription) CreateHistoryStep()
        {
            var state = CreateState();
            // Without image info the size is empty (0 x 0) when the step is serialized.
            var imageSize = _document.ImageStorage.ImageInfo?.CurrentImageSize ?? System.Drawing.Size.Empty;
            var (step, cropDescription) = HistoryLayersParser.Serialize(state, imageSize);
            return (state, step, cropDescription);
        }

        /// <summary>
        /// Writes a history step to the file the cache keeps for the step's id.
        /// </summary>
        public void SaveHistoryStep(string stepId, DictionaryNode step)
        {
            Save(step, _cacheManager.GetNameHistoryStepFile(stepId), PListFormat.Binary);
        }

        private ParsedDocumentState CreateState()
        {
            var layers = _document.Layers;
            // When the first layer is hidden, the layer after it is treated as the original layer
            // and current positions are shifted down by one. For layers [hidden, A, B] with B
            // current, A gets the canvas size and CurrentLayerPos is 2 - 1 = 1. The hidden layer
            // is still written. A current layer that is the hidden one, or not found, gives a
            // position of 0 through Math.Max.
            var hiddenFirst = layers.Count > 0 && layers[0].IsHidden ? 1 : 0;
            return new ParsedDocumentState
            {
                Layers = layers.Select((layer, index) => CreateLayerInfo(layer, index == hiddenFirst)).ToList(),
                CurrentLayerPos = Math.Max(0, layers.IndexOf(_document.CurrentLayer) - hiddenFirst),
                CropAdjustment = _document.ImageStorage.CropAdjustment,
                ImageOrientation = _document.ImageStorage.FlipRotateInfo?.GetImageOrientation() ?? MiplWrapper.ImageOrientationEnum.Default0
            };
        }

        /// <summary>
        /// Every layer is written with the same keys, with null names and presets as empty strings.
        /// Enabled is true for any state but Turned, and the history id and state are stored as
        /// text.
        /// </summary>
        private HistoryLayerInfo CreateLayerInfo(ILayer layer, bool isOriginalLayer)
        {
            var node = new DictionaryNode
            {
                { "Name", new StringNode(layer.Name ?? string.Empty) },
                { "Enabled", new BooleanNode(layer.LayerEnabled != LayerEnabledEnum.Turned) },
                { "Hidden", new BooleanNode(layer.IsHidden) },
                { "EffectsAmount", new RealNode(layer.FiltersAmount) },
                { "Amount", new RealNode(layer.Opacity) },
                { "BlendModeIdentifier", new StringNode(layer.BlendMode.ToString()) },
                { "BlendModeModified", new BooleanNode(layer.IsBlendModeChanged) },
                { "Transform", SerializeTransform(layer.TransformMatrix) },
                { "LayerUUID", new StringNode(layer.HistoryId.ToString()) },
                { "Identifier", new StringNode(layer.State.ToString()) },
                { "PresetUUID", new StringNode(layer.FiltersGroup?.Uuid ?? string.Empty) },
                { "SubLayersStates", SerializeFilters(layer.FiltersGroup?.Filters) }
            };
            if (isOriginalLayer)
            {
                var size = _document.ImageStorage.ImageInfo?.CurrentImageSize ?? System.Drawing.Size.Empty;
                // Written as "{width, height}" with invariant formatting; 1920 x 1080 gives
                // "{1920, 1080}". The doubled braces are literal braces in the format string.
                node.Add("PreferredCanvasSize", new StringNode(string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}}}", size.Width, size.Height)));
            }

            var info = new HistoryLayerInfo
            {
                Node = node,
                LayerType = layer.LayerType,
                ID = layer.HistoryId,
                State = layer.State,
                MaskGuid = SaveMask(layer)
            };
            // Only image layers that have a cached file carry a texture. The path is stored as the
            // cache's key for it, and the bare file name is added only when the texture was
            // changed from the original.
            if (layer.LayerType == LayerTypeEnum.ImageLayer && !string.IsNullOrEmpty(layer.CacheNameImageFile))
            {
                info.TexturePath = GetKey(layer.CacheNameImageFile);
                if (layer.IsOriginalTextureModyfied)
                {
                    info.HistoryTextureName = Path.GetFileName(layer.CacheNameImageFile);
                }

                _cacheManager.AddToTemporaryCollection(layer.CacheNameImageFile);
            }

            return info;
        }

        /// <summary>
        /// Recurses into sub-filters with the same layout; null filters give an empty array.
        /// </summary>
        private ArrayNode SerializeFilters(IEnumerable<IFilterDTO> filters)
        {
            var array = new ArrayNode();
            foreach (var filter in filters ?? Enumerable.Empty<IFilterDTO>())
            {
                var node = new DictionaryNode
                {
                    { "LayerIdentifier", new StringNode(FilterNamesCollection.ToString(filter.FilterType)) },
                    { "Identifier", new StringNode(filter.State.ToString()) },
                    { "Enabled", new BooleanNode(filter.LayerEnabled != LayerEnabledEnum.Turned) },
                    { "Hidden", new BooleanNode(filter.IsHidden) },
                    { "Amount", new RealNode(filter.Opacity) },
                    { "BlendModeIdentifier", new StringNode(filter.BlendMode.ToString()) },
                    { "BlendModeModified", new BooleanNode(filter.IsBlendModeChanged) },
                    { "EffectsArray", SerializeEffects(filter.Effects) },
                    { "SubLayersStates", SerializeFilters(filter.SubFilters) }
                };
                // A filter's mask name is written only when it has a mask.
                var maskGuid = SaveMask(filter);
                if (maskGuid != Guid.Empty)
                {
                    node.Add("HistoryMaskName", new StringNode(maskGuid.ToString()));
                }

                array.Add(node);
            }

            return array;
        }

        /// <summary>
        /// Only EffectDTO instances are written; other effect types are skipped. Effects are
        /// grouped by effect name into one entry each, with parameters keyed by ParamName. For
        /// example, two "Curve" effects named "Red" and "Green" give one "Curve" entry with two
        /// parameters. Within a group a repeated ParamName overwrites the earlier one, and a null
        /// name becomes the empty key.
        /// </summary>
        private static ArrayNode SerializeEffects(IEnumerable<IEffectDTO> effects)
        {
            var array = new ArrayNode();
            foreach (var group in (effects ?? Enumerable.Empty<IEffectDTO>()).OfType<EffectDTO>().GroupBy(effect => effect.EffectName))
            {
                var parameters = new DictionaryNode();
                foreach (var effect in group)
                {
                    var parameter = new DictionaryNode
                    {
                        { "Value", new RealNode(effect.GetValue()) },
                        { "OptionalDataType", new IntegerNode((int)effect.OptionalDataType) }
                    };
                    // A NaN normalized value is left out rather than written.
                    if (effect is NormalizedEffectDTO normalized && !double.IsNaN(normalized.NormalizedValue))
                    {
                        parameter.Add("NormalizedValue", new RealNode(normalized.NormalizedValue));
                    }

                    // Only text or a list of floats is written as optional data; any other kind is
                    // omitted.
                    switch (effect.OptionalData)
                    {
                        case string text:
                            parameter.Add("OptionalData", new StringNode(text));
                            break;
                        case List<float> numbers:
                            var numbersNode = new ArrayNode();
                            numbers.ForEach(number => numbersNode.Add(new RealNode(number)));
                            parameter.Add("OptionalData", numbersNode);
                            break;
                    }

                    parameters[effect.ParamName ?? string.Empty] = parameter;
                }

                array.Add(new DictionaryNode
                {
                    { "Identifier", new StringNode(group.Key ?? string.Empty) },
                    { "Parameters", parameters }
                });
            }

            return array;
        }

        /// <summary>
        /// The stored matrix is the transpose of the editor's: m12 holds M21 and m21 holds M12.
        /// </summary>
        private static DictionaryNode SerializeTransform(System.Windows.Media.Matrix matrix)
        {
            return new DictionaryNode
            {
                { "m11", new RealNode(matrix.M11) },
                { "m12", new RealNode(matrix.M21) },
                { "m21", new RealNode(matrix.M12) },
                { "m22", new RealNode(matrix.M22) },
                { "tX", new RealNode(matrix.OffsetX) },
                { "tY", new RealNode(matrix.OffsetY) }
            };
        }

        /// <summary>
        /// Writes the layout's mask to the cache under its state and gives the state; Guid.Empty
        /// for a layout without a mask.
        /// </summary>
        private Guid SaveMask(ILayout layout)
        {
            // A layout counts as having no mask unless it has both mask data and a non-empty mask
            // state.
            if (layout.Mask == null || layout.MaskState == Guid.Empty)
            {
                return Guid.Empty;
            }

            // The resource that AddMaskToResources returns for the mask is what is added to the
            // temporary collection.
            _cacheManager.AddToTemporaryCollection(_cacheManager.AddMaskToResources(layout.MaskState, layout.Mask));
            return layout.MaskState;
        }

        private DictionaryNode CreateRoot(string stepId, ParsedDocumentState state, DictionaryNode cropDescription, bool saveOriginalImage)
        {
            // The single history entry: the step id written by SaveHistoryStep, the first-step
            // action name and the orientation as its integer value.
            var step = new DictionaryNode
            {
                { "uuid", new StringNode(stepId) },
                { "actionName", new StringNode(ImageDocumentParser.FirstStepName) },
                { "additionalInfo", new StringNode(string.Empty) },
                { "kMPHistoryDictionaryOrientationKey", new IntegerNode((int)state.ImageOrientation) }
            };
            // The crop description is present only when the step has a crop.
            if (cropDescription != null)
            {
                step.Add("CropDescription", cropDescription);
            }

            var cachedTextures = new DictionaryNode();
            // Each cached entry's key maps to its resource name, the dictionary that
            // DeserializeDocument registers again on load; a repeated key keeps the last resource.
            foreach (var cache in _cacheManager.CachedCollectionList)
            {
                cachedTextures[cache.Key] = new StringNode(cache.ResourceName);
            }

            var root = new DictionaryNode();
            var info = _document.DocumentInfo;
            // Without document info, none of the bundle keys are written; any null field is
            // written as an empty string.
            if (info != null)
            {
                root.Add("CFBundleIdentifier", new StringNode(info.CFBundleIdentifier ?? string.Empty));
                root.Add("CFBundleInfoDictionaryVersion", new StringNode(info.CFBundleInfoDictionaryVersion ?? string.Empty));
                root.Add("CFBundleName", new StringNode(info.CFBundleName ?? string.Empty));
                root.Add("CFBundlePackageType", new StringNode(info.CFBundlePackageType ?? string.Empty));
                root.Add("CFBundleShortVersionString", new StringNode(info.CFBundleShortVersionString ?? string.Empty));
                root.Add("CFBundleVersion", new StringNode(info.CFBundleVersion ?? string.Empty));
                root.Add("MPMainBundleIdentifier", new StringNode(info.MPMainBundleIdentifier ?? string.Empty));
                root.Add("DocumentVersion", new StringNode(info.DocumentVersion ?? string.Empty));
            }

            // The flag is the inverse of saveOriginalImage. The original path is the first layer's
            // texture key that is not empty, and it is empty when the original is not saved or no
            // layer has a texture.
            root.Add("MPdeleteOrigResources", new BooleanNode(!saveOriginalImage));
            root.Add("MPOriginalImagePath", new StringNode(saveOriginalImage ? state.Layers.FirstOrDefault(layer => !string.IsNullOrEmpty(layer.TexturePath))?.TexturePath ?? string.Empty : string.Empty));
            root.Add("MPHistoryDict", new DictionaryNode
            {
                { "cachedTexturesDict", cachedTextures },
                { "currentLevelOfHistory", new IntegerNode(0) },
                { "historyDicts", new ArrayNode { step } }
            });
            return root;
        }

        /// <summary>
        /// The key the cache knows the file by; the path itself when the cache has none.
        /// </summary>
        private string GetKey(string cachedFile)
        {
            var key = _cacheManager.SerializeCacheName(cachedFile);
            // An empty or null key from the cache falls back to the file's own path.
            return string.IsNullOrEmpty(key) ? cachedFile : key;
        }

        /// <summary>
        /// Creates the folder if needed, and File.Create overwrites any existing file at the path.
        /// </summary>
        internal static void Save(PNode node, string path, PListFormat format)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                PList.Save(node, stream, format);
            }
        }
    }
}
