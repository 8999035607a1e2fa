/*
 * Turns a preset's plist dictionary into a FiltersGroupDTO. The group's fields come from the root,
 * its filter tree from the AdjustmentLayers array, and each filter's effects from its Effects
 * array. GetFilters recurses through Sublayers, and GetEffects makes one EffectDTO for every
 * effect parameter. Texture paths are sent through GetResourcePath, which maps them to files under
 * the preset's folder by way of the root's CachedResources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Core.Services;
using Common.Core.Storages;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.Presets
{
    /// <summary>
    /// Reads a preset written by SerializePreset back into its filters, effects and identity. Textures that the preset carries are found through its cached resources, beside the preset file.
    /// </summary>
    public static class DeserializePreset
    {
        /// <summary>
        /// Static and shared by all calls, so IDs stay distinct across presets. Within one preset
        /// the group takes its ID first, then each filter takes one before its sublayers are read,
        /// which gives a depth-first order.
        /// </summary>
        private static readonly NumberGeneratorService IdGenerator = new NumberGeneratorService();

        /// <param name="root">The preset's root dictionary.</param>
        /// <param name="path">The folder the preset file is in.</param>
        /// <param name="presetName">The name the preset is shown under.</param>
        /// <param name="idGroup">The group it is filed in.</param>
        public static IFiltersGroupDTO GetPreset(DictionaryNode root, string path, string presetName, int idGroup)
        {
            if (root == null)
            {
                return null;
            }

            var resources = PListParseHelper.GetDictionaryNode(root, "CachedResources");
            // A null or empty presetName falls back to the Name stored in the plist, and top-level
            // filters get parent ID 0. Priority is cast from the stored long to a byte, so it
            // comes through unchanged only within 0 to 255.
            return new FiltersGroupDTO
            {
                ID = IdGenerator.GetNextID(),
                Name = string.IsNullOrEmpty(presetName) ? PListParseHelper.GetValueStringNode(root, "Name") : presetName,
                IdGroup = idGroup,
                Uuid = PListParseHelper.GetValueStringNode(root, "uuid"),
                GroupIdentifier = PListParseHelper.GetValueStringNode(root, "group_identifier"),
                Priority = (byte)PListParseHelper.GetValueLongNode(root, "priority"),
                Filters = GetFilters(PListParseHelper.GetArrayNode(root, "AdjustmentLayers"), path, resources, 0)
            };
        }

        private static List<IFilterDTO> GetFilters(ArrayNode filterNodes, string path, DictionaryNode resources, uint parentID)
        {
            var filters = new List<IFilterDTO>();
            // A missing array gives an empty list, and entries that are not dictionaries are
            // skipped.
            foreach (var filterNode in filterNodes?.OfType<DictionaryNode>() ?? Enumerable.Empty<DictionaryNode>())
            {
                var identifier = PListParseHelper.GetValueStringNode(filterNode, "Identifier");
                var filterType = FilterNamesCollection.FromString(identifier);
                // An identifier FilterNamesCollection does not recognise drops the whole entry,
                // together with its effects and sublayers.
                if (filterType == null)
                {
                    continue;
                }

                // A filter with no Enabled key counts as enabled; only an explicit false turns it
                // off. Its ID is taken here, before its children are read, so they can receive it
                // as their parent ID.
                var filter = new FilterDTO(filterType.Value, identifier, IdGenerator.GetNextID(), parentID, false, 0)
                {
                    LayerEnabled = !filterNode.ContainsKey("Enabled") || PListParseHelper.GetValueBooleanNode(filterNode, "Enabled")
                        ? LayerEnabledEnum.Default
                        : LayerEnabledEnum.Turned
                };
                var blendMode = MiplBlendMode.TryParse(PListParseHelper.GetValueStringNode(filterNode, "BlendModeIdentifier"));
                // A missing or unknown blend mode leaves the FilterDTO's own default in place.
                if (blendMode != null)
                {
                    filter.BlendMode = blendMode.Value;
                }

                filter.Effects = GetEffects(PListParseHelper.GetArrayNode(filterNode, "Effects"), path, resources, filter.ID);
                // Sublayers is a dictionary that wraps its own AdjustmentLayers array, which is
                // read with this filter's ID as the parent.
                var subFilters = PListParseHelper.GetDictionaryNode(filterNode, "Sublayers");
                if (subFilters != null)
                {
                    filter.SubFilters = GetFilters(PListParseHelper.GetArrayNode(subFilters, "AdjustmentLayers"), path, resources, filter.ID);
                }

                filters.Add(filter);
            }

            return filters;
        }

        private static List<IEffectDTO> GetEffects(ArrayNode effectNodes, string path, DictionaryNode resources, uint filterID)
        {
            var effects = new List<IEffectDTO>();
            foreach (var effectNode in effectNodes?.OfType<DictionaryNode>() ?? Enumerable.Empty<DictionaryNode>())
            {
                var effectName = PListParseHelper.GetValueStringNode(effectNode, "Identifier");
                var parameters = PListParseHelper.GetDictionaryNode(effectNode, "Parameters");
                // Each parameter becomes its own EffectDTO, so an effect with three parameters
                // yields three entries that share EffectName and FilterID. An effect with no
                // Parameters dictionary yields none.
                foreach (var parameter in parameters ?? new DictionaryNode())
                {
                    var parameterNode = parameter.Value as DictionaryNode;
                    var optionalDataType = (OptionalDataTypes)PListParseHelper.GetValueLongNode(parameterNode, "OptionalDataType");
                    var effect = new EffectDTO
                    {
                        Name = parameter.Key,
                        ParamName = parameter.Key,
                        EffectName = effectName,
                        FilterID = filterID,
                        Value = PListParseHelper.GetValueRealNode(parameterNode, "Value"),
                        OptionalDataType = optionalDataType
                    };
                    // ChangeState is called only once both Value and the optional data are set.
                    SetOptionalData(effect, parameterNode, path, resources);
                    effect.ChangeState();
                    effects.Add(effect);
                }
            }

            return effects;
        }

        private static void SetOptionalData(EffectDTO effect, DictionaryNode parameterNode, string path, DictionaryNode resources)
        {
            // Only these three types carry optional data; for any other type OptionalData stays
            // unset.
            switch (effect.OptionalDataType)
            {
                case OptionalDataTypes.NamedString:
                    var namedString = PListParseHelper.GetDictionaryNode(parameterNode, "OptionalData");
                    // NamedString keeps the original file name and the path in a nested
                    // dictionary, and only the path is resolved through the resources.
                    effect.OptionalDataInfo = PListParseHelper.GetValueStringNode(namedString, "MPParameterOptionalDataOrigFileNameKey");
                    effect.OptionalData = GetResourcePath(PListParseHelper.GetValueStringNode(namedString, "MPParameterOptionalDataPathKey"), path, resources);
                    break;
                case OptionalDataTypes.TextureParameter:
                    effect.OptionalData = GetResourcePath(PListParseHelper.GetValueStringNode(parameterNode, "OptionalData"), path, resources);
                    break;
                case OptionalDataTypes.ArrayReal:
                    effect.OptionalData = PListParseHelper.GetListRealNode(parameterNode, "OptionalData");
                    break;
            }
        }

        /// <summary>
        /// A texture the preset carries is read from its copy beside the preset; any other path is kept as written.
        /// </summary>
        private static string GetResourcePath(string sourcePath, string path, DictionaryNode resources)
        {
            var copy = PListParseHelper.GetValueStringNode(resources, sourcePath ?? string.Empty);
            // The leading slashes are trimmed because Path.Combine returns the second part alone
            // when that part is rooted, which would drop the folder. For example, folder Presets
            // and stored copy /tex/a.png give Presets\tex\a.png on Windows. With no copy or no
            // folder, the source path is returned as written.
            return string.IsNullOrEmpty(copy) || string.IsNullOrEmpty(path)
                ? sourcePath
                : Path.Combine(path, copy.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
