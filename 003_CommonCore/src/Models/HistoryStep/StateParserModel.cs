/*
 * Turns the property-list history state of an image document into model objects. StateParserModel
 * reads document-level values (orientation, preferred canvas size, crop) straight from the root
 * dictionary. DeserializeFiltersGroup builds a layer's FiltersGroupDTO: each entry of
 * "SubLayersStates" becomes a FilterDTO, recursing into child filters. Each filter's effects are
 * cloned from the templates in IFiltersInfo and then filled from the stored parameters, so a
 * missing or mismatched parameter keeps its template default. After parsing, the group is matched
 * to a workspace and the layer's develop parameters are set from the neural-network filter's
 * sub-filters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;
using Unity;
using MiplOptionalDataTypes = Common.Infrastructure.Enums.OptionalDataTypes;
using FilterNames = Common.Core.Storages.FilterNamesCollection;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Models.HistoryStep
{
    /// <summary>
    /// Holds no state, so each method reads one value from the root dictionary it is given and can
    /// be called in any order.
    /// </summary>
    public class StateParserModel
    {
        /// <summary>
        /// The stored long is cast to int and checked against the enum, so any number that is not a
        /// member of ImageOrientationEnum comes back as Undefined instead of an invalid enum value.
        /// </summary>
        public ImageOrientationEnum GetImageOrientation(DictionaryNode rootNode)
        {
            var longIntOrientation = (int)rootNode.GetValueLongNode("kMPHistoryDictionaryOrientationKey");
            if (!Enum.IsDefined(typeof(ImageOrientationEnum), longIntOrientation))
                return ImageOrientationEnum.Undefined;
            return (ImageOrientationEnum)longIntOrientation;
        }

        /// <summary>
        /// Only the first layer's "PreferredCanvasSize" string is used; Size.Empty is returned when
        /// "Layers" is missing, is empty, or its first entry is not a dictionary.
        /// </summary>
        public Size GetPreferredCanvasSize(DictionaryNode rootNode)
        {
            Size resultingSize = Size.Empty;
            ArrayNode layers = rootNode.GetArrayNode("Layers");
            // The null-conditional makes a missing array compare as null, and null > 0 is false,
            // so the block is skipped without a separate null check.
            if (layers?.Count > 0)
            {
                DictionaryNode dictionaryNode = layers[0] as DictionaryNode;
                if (dictionaryNode != null)
                    resultingSize = PListParseHelper.GetValueStringNode(dictionaryNode, "PreferredCanvasSize").ParseSizeFromString();
            }

            return resultingSize;
        }

        /// <summary>
        /// The result of TryParse is ignored, so the caller receives whatever the out value holds,
        /// whether or not parsing succeeded.
        /// </summary>
        public ICropAdjustment GetCropDescription(DictionaryNode rootNode)
        {
            CropHelper.TryParse(rootNode.GetDictionaryNode("CropDescription"), out var cropAdjustment);
            return cropAdjustment;
        }

        /// <summary>
        /// As with the crop description, the out value is returned whether or not TryGetImageSize
        /// succeeded.
        /// </summary>
        public Size GetCropImageSize(DictionaryNode rootNode)
        {
            CropHelper.TryGetImageSize(rootNode.GetDictionaryNode("CropDescription"), out var cropImageSize);
            return cropImageSize;
        }
    }

    /// <summary>
    /// Rebuilds one layer's filter group from history. The filter catalogue and workspace list come
    /// from the container, and the cache manager and ID generator are passed in. Every FilterDTO
    /// created here takes a fresh ID from the generator.
    /// </summary>
    internal class DeserializeFiltersGroup
    {
        private readonly ICacheManager _cacheManager;
        private readonly INumberGeneratorService _numberGeneratorService;
        private readonly IFiltersInfo _filtersInfo;
        private readonly IWorkspacesList _workspacesList;
        /// <summary>
        /// Resolving IFiltersInfo and IWorkspacesList here means the container must have them
        /// registered before any instance is created.
        /// </summary>
        internal DeserializeFiltersGroup(ICacheManager cacheManager, INumberGeneratorService numberGeneratorService)
        {
            _filtersInfo = ApplicationEnvironment.IOContainer.Instance.Resolve<IFiltersInfo>();
            _workspacesList = ApplicationEnvironment.IOContainer.Instance.Resolve<IWorkspacesList>();
            _cacheManager = cacheManager;
            _numberGeneratorService = numberGeneratorService;
        }

        /// <summary>
        /// Filters are parsed first because both the workspace lookup and SetLayerDevelopParameters
        /// read filtersGroup.Filters. Amount starts from layer.FiltersAmount but is overwritten
        /// later from "EffectsAmount".
        /// </summary>
        internal IFiltersGroupDTO ParseFiltersGroup<T>(DictionaryNode node, ILayer layer, IDeserializeSpecific<T> deserializeSpecific) where T : IImageDocument
        {
            var filtersGroup = new FiltersGroupDTO()
            {
                Amount = layer.FiltersAmount,
                GroupIdentifier = "User",
                Filters = ParseFilters(deserializeSpecific, node, layer),
                Uuid = PListParseHelper.GetValueStringNode(node, "PresetUUID"),
            };
            // Hidden filters are left out, so a workspace is matched only on the filters that are
            // actually applied.
            var appliedFilters = filtersGroup.Filters.Where(f => !f.IsHidden).ToList();
            var foundedWorkspace = _workspacesList.FindWorkspace(appliedFilters);
            if (foundedWorkspace != null)
            {
                // When a workspace matches, its identifier replaces "User" on both the group and
                // the layer; otherwise the group stays "User" and the layer's workspace is not
                // set.
                filtersGroup.GroupIdentifier = foundedWorkspace.Identifier;
                (layer as Layer).SetWorkspaceId(foundedWorkspace.Identifier);
            }

            // A group stored without a "PresetUUID" gets a new random GUID, so two loads of the
            // same history give different Uuids.
            if (string.IsNullOrEmpty(filtersGroup.Uuid))
                filtersGroup.Uuid = Guid.NewGuid().ToString();
            // This replaces the layer.FiltersAmount value set in the initializer with the stored
            // "EffectsAmount".
            filtersGroup.Amount = PListParseHelper.GetValueRealNode(node, "EffectsAmount");
            SetLayerDevelopParameters(layer, filtersGroup);
            return filtersGroup;
        }

        /// <summary>
        /// The mask file's name, without its extension, must parse as a GUID. For example, a GUID
        /// followed by ".png" restores the mask state for that GUID, while any other name is
        /// ignored without error.
        /// </summary>
        protected void SetFilterMaskState(DictionaryNode node, FilterDTO filter)
        {
            string hasMask = PListParseHelper.GetValueStringNode(node, "HistoryMaskName");
            if (string.IsNullOrEmpty(hasMask))
                return;

            if (Guid.TryParse(Path.GetFileNameWithoutExtension(hasMask), out var filterIdentifier))
                filter.SetMaskStateFromHistory(filterIdentifier);
        }

        /// <summary>
        /// Returns an empty list, never null, when "SubLayersStates" is absent. Entries for which
        /// ParseFilter returns null are dropped, so the result can be shorter than the stored
        /// array.
        /// </summary>
        private List<IFilterDTO> ParseFilters<T>(IDeserializeSpecific<T> deserializeSpecific, DictionaryNode rootNode, ILayer layer) where T : IImageDocument
        {
            List<IFilterDTO> deserializeFilters = new List<IFilterDTO>();
            ArrayNode appliedFilters = PListParseHelper.GetArrayNode(rootNode, "SubLayersStates");
            if (appliedFilters != null)
            {
                foreach (var filterType in appliedFilters)
                {
                    var filter = ParseFilter(deserializeSpecific, filterType as DictionaryNode, layer);
                    if (filter != null)
                        deserializeFilters.Add(filter);
                }
            }

            return deserializeFilters;
        }

        /// <summary>
        /// The stored identifier is first translated by the document-specific deserializer and then
        /// normalised through FilterNames before the catalogue lookup. An entry without an
        /// identifier, or one the catalogue does not know, yields null and is skipped by the
        /// caller.
        /// </summary>
        private IFilterDTO ParseFilter<T>(IDeserializeSpecific<T> deserializeSpecific, DictionaryNode filterNode, ILayer layer) where T : IImageDocument
        {
            string layerIdentifier = PListParseHelper.GetValueStringNode(filterNode, "LayerIdentifier");
            if (string.IsNullOrEmpty(layerIdentifier))
                return null;
            layerIdentifier = FilterNames.ToString(deserializeSpecific.DeserializeFilterIdentifier(layerIdentifier));
            AdjustmentLayerInfo filterInfo = _filtersInfo.GetAdjustmentLayerInfo(layerIdentifier);
            if (filterInfo == null)
                return null;
            return ParseDefaultFilter(deserializeSpecific, filterInfo, filterNode, layer);
        }

        /// <summary>
        /// The effect list comes from the catalogue templates for this layer type and raw flag, not
        /// from the stored array. So the effect count and order always follow filterInfo, and
        /// stored effects with no template are ignored.
        /// </summary>
        private IFilterDTO ParseDefaultFilter<T>(IDeserializeSpecific<T> deserializeSpecific, AdjustmentLayerInfo filterInfo, DictionaryNode filterNode, ILayer layer) where T : IImageDocument
        {
            FilterDTO filter = new FilterDTO(filterInfo.FilterType, filterInfo.Name, _numberGeneratorService.GetNextID());
            SetFilterValues(filterNode, filter);
            SetFilterMaskState(filterNode, filter);
            var effects = new List<IEffectDTO>();
            ArrayNode effectsArrayNode = PListParseHelper.GetArrayNode(filterNode, "EffectsArray");
            // Materialised with ToList before the loop; the Cast throws if any template effect is
            // not an EffectDTO.
            foreach (EffectDTO effectDTO in filterInfo.GetEffects(layer.LayerType, layer.IsRaw).Cast<EffectDTO>().ToList())
            {
                DictionaryNode effectNode = null;
                // The parameter node is found by effect name, with the raw-specific flag passed
                // on. Its "Parameters" dictionary is then indexed by the effect's ParamName; when
                // no entry is found, effectNode stays null and ParseEffect keeps the template
                // defaults.
                DictionaryNode paramNode = deserializeSpecific.GetEffectsListNode(effectsArrayNode, effectDTO.EffectName, filterInfo.IsRawSpecificFilter());
                if (paramNode != null)
                    effectNode = paramNode.GetDictionaryNode("Parameters").GetDictionaryNode(effectDTO.ParamName);
                IEffectDTO effect = ParseEffect(deserializeSpecific, effectDTO, effectNode, layer);
                effects.Add(effect);
            }

            // Child filters reuse this same method recursively, so nesting in the catalogue can go
            // as deep as the stored data allows.
            filter.SubFilters = ParseSubFilters(deserializeSpecific, filterInfo.Child, filterNode, layer);
            filter.Effects = effects;
            // Saved filter state is restored only when "Identifier" parses as a GUID; otherwise
            // the filter keeps its default state.
            if (Guid.TryParse(PListParseHelper.GetValueStringNode(filterNode, "Identifier"), out var filterIdentifier))
                filter.SetStateFromHistory(filterIdentifier);
            return filter;
        }

        /// <summary>
        /// Returns null rather than an empty list when the catalogue has no children or the node
        /// has no "SubLayersStates". Otherwise it returns exactly one filter per child info, in
        /// catalogue order.
        /// </summary>
        private List<IFilterDTO> ParseSubFilters<T>(IDeserializeSpecific<T> deserializeSpecific, List<AdjustmentLayerInfo> subFilters, DictionaryNode nodeFilter, ILayer layer) where T : IImageDocument
        {
            var settedFilters = new List<IFilterDTO>();
            var localFilters = PListParseHelper.GetArrayNode(nodeFilter, "SubLayersStates");
            if (subFilters == null || localFilters == null || localFilters.Count == 0)
                return null;
            foreach (var filter in subFilters)
            {
                // When no stored entry matches the child's identifier, filterNode is null;
                // SetFilterValues then returns early and every effect keeps its template default.
                var filterNode = PListParseHelper.SelectNodeFromArray(localFilters, "LayerIdentifier", filter.Identifier);
                settedFilters.Add(ParseDefaultFilter(deserializeSpecific, filter, filterNode, layer));
            }

            return settedFilters;
        }

        /// <summary>
        /// Only the five known keys are applied and all other keys are ignored. Properties whose
        /// key is absent keep the values set by the FilterDTO constructor.
        /// </summary>
        private void SetFilterValues(DictionaryNode filterNode, FilterDTO filter)
        {
            if (filterNode == null)
                return;
            foreach (var node in filterNode)
            {
                switch (node.Key)
                {
                    case "Enabled":
                        bool enabled = (node.Value as BooleanNode).Value;
                        if (enabled)
                        {
                            // LayerEnabled is assigned only when it differs, so the property is
                            // not written when it already holds the same value.
                            if (filter.LayerEnabled != LayerEnabledEnum.Enabled)
                                filter.LayerEnabled = LayerEnabledEnum.Enabled;
                        }
                        else
                        {
                            if (filter.LayerEnabled != LayerEnabledEnum.Disabled)
                                filter.LayerEnabled = LayerEnabledEnum.Disabled;
                        }
                        break;

                    case "Hidden":
                        bool isHidden = (node.Value as BooleanNode).Value;
                        filter.SetIsHiddenFilter(isHidden);
                        break;

                    // The stored "Amount" is the filter's opacity, not the group amount read from
                    // "EffectsAmount".
                    case "Amount":
                        double opacity = (node.Value as RealNode).Value;
                        filter.Opacity = opacity;
                        break;

                    case "BlendModeIdentifier":
                        var blendMode = MiplBlendMode.TryParse((node.Value as StringNode).Value);
                        // An unrecognised blend mode name skips to the next key, leaving BlendMode
                        // as it was.
                        if (blendMode == null)
                            continue;
                        filter.BlendMode = blendMode.Value;
                        break;

                    case "BlendModeModified":
                        bool blendModeModified = (node.Value as BooleanNode).Value;
                        filter.IsBlendModeChanged = blendModeModified;
                        break;
                }
            }
        }

        /// <summary>
        /// Works on a clone so the catalogue template is never modified. For a raw background
        /// layer, Temperature and Tint are wrapped in NormalizedEffectDTO so a normalised value can
        /// be stored alongside the model value.
        /// </summary>
        private IEffectDTO ParseEffect<T>(IDeserializeSpecific<T> deserializeSpecific, EffectDTO effectDTO, DictionaryNode parameterNode, ILayer layer) where T : IImageDocument
        {
            //Special case for raw
            EffectDTO effect = layer.IsRaw && layer.LayerType == LayerTypeEnum.BackgroundLayer && (effectDTO.ParamName == "Temperature" || effectDTO.ParamName == "Tint")
                ? new NormalizedEffectDTO((EffectDTO)effectDTO.Clone())
                : effectDTO.Clone() as EffectDTO;

            // With no parameter node, the type defaults to the template's own type, so parsing
            // goes on and ParseValue returns the template Default.
            MiplOptionalDataTypes type = effect.OptionalDataType;
            if (parameterNode != null)
                type = (MiplOptionalDataTypes)PListParseHelper.GetValueLongNode(parameterNode, "OptionalDataType");

            // A stored OptionalDataType that differs from the template means the saved parameter
            // does not fit this effect, so the untouched clone with its default values is
            // returned.
            if (type != effect.OptionalDataType)
                return effect;

            // Both the value and the optional data are read through the template effectDTO and not
            // through the wrapped clone.
            effect.Value = ParseValue(parameterNode, effectDTO);
            SetNormalizeValue(effect, parameterNode);
            effect.OptionalData = ParseOptionalData(deserializeSpecific, effect.OptionalDataType, parameterNode, effectDTO.OptionalData);
            effect.OptionalDataInfo = ParseOptionalDataInfo(effect.OptionalDataType, parameterNode);
            // The converters are copied from the template so the returned effect converts values
            // the same way the catalogue effect does.
            effect.ConverterToMipl = effectDTO.ConverterToMipl;
            effect.ConverterToModel = effectDTO.ConverterToModel;
            return effect;
        }

        /// <summary>
        /// A wrapped effect keeps its model Value and also gets NormalizedValue, which can be NaN.
        /// A plain Temperature or Tint effect instead has its Value replaced by the stored
        /// normalised value, but only when that value is not NaN.
        /// </summary>
        private void SetNormalizeValue(EffectDTO effectDto, DictionaryNode parameterNode)
        {
            if (effectDto is NormalizedEffectDTO normalEffectDto)
                normalEffectDto.NormalizedValue = ParseNormalizedValue(parameterNode, new NormalizedEffectDTO(normalEffectDto));
            else if (effectDto.ParamName == "Temperature" || effectDto.ParamName == "Tint")
            {
                double normalizedValue = ParseNormalizedValue(parameterNode, new NormalizedEffectDTO(effectDto));
                if (!Double.IsNaN(normalizedValue))
                    effectDto.Value = normalizedValue;
            }
        }

        /// <summary>
        /// Gives NaN when there is no node or converter, so callers can tell whether a value
        /// exists. Otherwise "NormalizedValue" is preferred, then "Value", then 0; for example, a
        /// node holding only Value 0.3 gives 0.3.
        /// </summary>
        private double ParseNormalizedValue(DictionaryNode parameterNode, NormalizedEffectDTO effectDTO)
        {
            if (parameterNode == null || effectDTO.ConverterToModel == null)
                return Double.NaN;
            double normalizedValue = parameterNode.GetValue("NormalizedValue") ?? parameterNode.GetValue("Value") ?? 0;
            return normalizedValue;
        }

        /// <summary>
        /// The stored real is cast to float before conversion, so values come back with single
        /// precision. A missing node or converter gives the template Default unchanged.
        /// </summary>
        private double ParseValue(DictionaryNode parameterNode, EffectDTO effectDTO)
        {
            if (parameterNode == null || effectDTO.ConverterToModel == null)
                return effectDTO.Default;
            double value = PListParseHelper.GetValueRealNode(parameterNode, "Value");
            value = effectDTO.ConverterToModel((float)value, effectDTO);
            return value;
        }

        /// <summary>
        /// Only the NData type carries extra information, namely the original file name kept inside
        /// the "OptionalData" dictionary; every other type yields null.
        /// </summary>
        private object ParseOptionalDataInfo(MiplOptionalDataTypes optionalDataType, DictionaryNode parameterNode)
        {
            if (parameterNode == null)
                return null;
            if (optionalDataType == MiplOptionalDataTypes.MPParameterOptionalDataNDataType)
            {
                DictionaryNode optionalData = PListParseHelper.GetDictionaryNode(parameterNode, "OptionalData");
                if (optionalData != null)
                    return PListParseHelper.GetValueStringNode(optionalData, "MPParameterOptionalDataOrigFileNameKey");
            }
            return null;
        }

        /// <summary>
        /// The cached file name is checked before the path key, so when both are present the cache
        /// manager resolves the cached file. Null means neither key held a non-empty string.
        /// </summary>
        private string DeserializeStringParameterFromDictNode(DictionaryNode parameterNode)
        {
            var optionalDataNode = PListParseHelper.GetDictionaryNode(parameterNode, "OptionalData");
            if (optionalDataNode != null)
            {
                string cachedFileName = PListParseHelper.GetValueStringNode(optionalDataNode, "MPCachedFileNameOptionalDataKey");
                if (!string.IsNullOrEmpty(cachedFileName))
                    return _cacheManager.GetFullPathToResource(cachedFileName);
                string keyString = PListParseHelper.GetValueStringNode(optionalDataNode, "MPParameterOptionalDataPathKey");
                if (!string.IsNullOrEmpty(keyString))
                    return _cacheManager.GetPathFileByKey(keyString);
            }
            return null;
        }

        /// <summary>
        /// When "OptionalData" is stored as a plain string, its meaning depends on the document
        /// type, so resolving it is left to the document-specific deserializer.
        /// </summary>
        private string DeserializeStringParameterFromStringNode<T>(IDeserializeSpecific<T> deserializeSpecific, DictionaryNode parameterNode) where T : IImageDocument
        {
            string stringNode = PListParseHelper.GetValueStringNode(parameterNode, "OptionalData");
            if (!string.IsNullOrEmpty(stringNode))
                return deserializeSpecific.DeserializeEffectOptionalData(_cacheManager, stringNode);
            return null;
        }

        /// <summary>
        /// Falls back to the template's optional data whenever nothing usable is stored. Numbers
        /// arrays become a list of reals. String and NData types become a path, read either from a
        /// plain string or from a dictionary depending on how "OptionalData" was saved.
        /// </summary>
        private object ParseOptionalData<T>(IDeserializeSpecific<T> deserializeSpecific, MiplOptionalDataTypes optionalDataType, DictionaryNode parameterNode, object miplOptionalData) where T : IImageDocument
        {
            if (parameterNode == null)
                return miplOptionalData;
            switch (optionalDataType)
            {
                case MiplOptionalDataTypes.MPParameterOptionalDataNumbersArrayType:
                    ArrayNode optionalDataNode = PListParseHelper.GetArrayNode(parameterNode, "OptionalData");
                    if (optionalDataNode != null)
                        return PListParseHelper.GetListRealNode(optionalDataNode, "OptionalData");
                    break;

                case MiplOptionalDataTypes.MPParameterOptionalDataStringType:
                case MiplOptionalDataTypes.MPParameterOptionalDataNDataType:
                    // The empty string is always overwritten by one of the two branches below, and
                    // either helper may return null, which triggers the fallback.
                    string result = string.Empty;
                    if (parameterNode.CheckDictionaryNodeIsStringNode("OptionalData"))
                        result = DeserializeStringParameterFromStringNode(deserializeSpecific, parameterNode);
                    else
                        result = DeserializeStringParameterFromDictNode(parameterNode);
                    if (result != null)
                        return result;
                    break;
            }
            return miplOptionalData;
        }

        /// <summary>
        /// Uses the first NeuralNetwork filter only. The loop stops at the first sub-filter holding
        /// all three parameters; otherwise each pass overwrites all three lookups, so the values
        /// come from the last sub-filter scanned.
        /// </summary>
        private void SetLayerDevelopParameters(ILayer layer, FiltersGroupDTO filtersGroup)
        {
            var neurax = filtersGroup.Filters?.FirstOrDefault(x => x.FilterType == Filters.NeuralNetwork);
            IEffectDTO autoLensCorrectionOnParameter = null, chromaticAberrationOnParameter = null, defringeOnParameter = null;
            if (neurax != null && neurax.SubFilters != null)
            {
                foreach (var filter in neurax.SubFilters)
                {
                    autoLensCorrectionOnParameter = filter.Effects.FirstOrDefault(y => y.ParamName == "AutoLensCorrectionOn");
                    chromaticAberrationOnParameter = filter.Effects.FirstOrDefault(y => y.ParamName == "ChromaticAberrationOn");
                    defringeOnParameter = filter.Effects.FirstOrDefault(y => y.ParamName == "DefringeOn");
                    if (autoLensCorrectionOnParameter != null && chromaticAberrationOnParameter != null && defringeOnParameter != null)
                        break;
                }
                // Each develop parameter is written only when its effect was found, so parameters
                // that were not found keep their current values on the layer.
                if (autoLensCorrectionOnParameter != null)
                    layer.DevelopParameters.FixLensDistortion = autoLensCorrectionOnParameter.Value;
                if (chromaticAberrationOnParameter != null)
                    layer.DevelopParameters.RemoveChromaticAberration = chromaticAberrationOnParameter.Value;
                if (defringeOnParameter != null)
                    layer.DevelopParameters.Defringe = defringeOnParameter.Value;
            }
        }
    }
}
