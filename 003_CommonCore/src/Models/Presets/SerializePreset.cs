/*
 * Turns a preset filter group into a property-list dictionary for saving, built with PListNet
 * nodes. Visible filters are written recursively, with effects grouped by name and only changed
 * parameters stored. Textures and named-string files referenced by parameters are copied into a
 * "resources" folder under the user directory while the filters are written. Each copy is recorded
 * in ListResources and then emitted as CachedResources. ListResources is filled only as a side
 * effect of serializing the filters, so it has to be populated before the CachedResources node is
 * built.
 */
using Common.Core.Containers;
using Common.Core.Containers.Models;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Storages;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using PListNet;
using PListNet.Nodes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;

namespace Common.Core.Models.Presets
{
    public class SerializePreset
    {
        private readonly string _pathToUserDirectory;
        private readonly IFiltersGroupDTO _preset;
        private readonly int _priority;

        /// <summary>
        /// Pairs of (key path, relative "/resources/..." path) recorded by SaveTexture. The list is
        /// created only in the constructor, so entries from earlier Serialize calls remain.
        /// </summary>
        public List<Tuple<string, string>> ListResources { get; private set; }

        public SerializePreset(IFiltersGroupDTO preset, int priority, string pathToUserDirectory)
        {
            _preset = preset;
            _priority = priority;
            _pathToUserDirectory = pathToUserDirectory;
            Init();
        }

        public DictionaryNode Serialize()
        {
            #region Filters
            var filterList = new ArrayNode();

            // Built before the root dictionary on purpose: serializing filters fills
            // ListResources, which SerializeCachedResources reads below.
            _preset.Filters.ToList().ForEach(filter =>
            {
                var node = SerializeFilterByType(filter);
                if (node != null)
                {
                    filterList.Add(node);
                }
            });
            #endregion

            var root = new DictionaryNode
            {
                {"AdjustmentLayers", filterList},
                {"Name", new StringNode(this._preset.Name)},
                {"CachedResources", SerializeCachedResources()},
                {"group_identifier", new StringNode(((IFiltersGroupMIPL)this._preset).GroupIdentifier)},
                {"priority", new IntegerNode(this._priority)},
                {"uuid", new StringNode(((IFiltersGroupMIPL)this._preset).Uuid)}
            };

            return root;
        }

        private void Init()
        {
            ListResources = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// When the same key was recorded more than once, only the first mapping is kept.
        /// </summary>
        private DictionaryNode SerializeCachedResources()
        {
            var dictionary = new DictionaryNode();
            ListResources.ForEach(x =>
            {
                if (!dictionary.ContainsKey(x.Item1))
                {
                    dictionary.Add(x.Item1, new StringNode(x.Item2));
                }
            });

            return dictionary;
        }

        /// <summary>
        /// Hidden filters and retouch layers are left out of the saved preset. Sub-filters go
        /// through SerializeFilterDefault directly, so this exclusion applies only at the top
        /// level.
        /// </summary>
        private DictionaryNode SerializeFilterByType(IFilterDTO filter)
        {
            if (filter.IsHidden)
            {
                return null;
            }
            var result = filter.FilterType;

            return result == Filters.RetouchLayer ? null : SerializeFilterDefault(filter);
        }

        /// <summary>
        /// Returns null when there are no sub-filters, which makes the caller omit the "Sublayers"
        /// key. An empty list still produces an empty array.
        /// </summary>
        public DictionaryNode SerializeSubFilters(IFilterDTO filter)
        {
            if (filter.SubFilters == null)
            {
                return null;
            }

            var node = new ArrayNode();
            foreach (var subFilter in filter.SubFilters)
            {
                node.Add(SerializeFilterDefault(subFilter));
            }

            return new DictionaryNode() {{"AdjustmentLayers", node}};
        }

        private DictionaryNode SerializeFilterDefault(IFilterDTO filter)
        {
            var effectList = new ArrayNode();

            filter.Effects.GroupBy(x => ((IEffectMIPL)x).EffectName).Select(o => this.SerializeEffects(o, filter.ID)).ToList().ForEach(item => effectList.Add(item));

            var subFiltersNode = SerializeSubFilters(filter);

            // A plain adjustment layer is written with the develop layer identifier.
            var identifierValue = filter.FilterType == Filters.AdjustmentLayerType
                ? FilterNamesCollection.ToString(Filters.AdjustmentLayerDevelopLayerType)
                : FilterNamesCollection.ToString(filter.FilterType);

            var result = new DictionaryNode
            {
                {"BlendModeIdentifier", new StringNode(filter.BlendMode.ToString())},
                {"Effects", effectList},
                {"Identifier", new StringNode(identifierValue)},
                {"Enabled", new BooleanNode(filter.LayerEnabled == LayerEnabledEnum.Enabled)}
            };

            if (subFiltersNode != null)
            {
                result.Add("Sublayers", subFiltersNode);
            }
            return result;
        }

        /// <summary>
        /// Raw-specific effect names are written under their non-raw names, so a saved preset uses
        /// the same identifiers for raw and non-raw sources.
        /// </summary>
        private DictionaryNode SerializeEffects(IGrouping<string, IEffectDTO> effects, uint filterID)
        {
            var name = effects.Key;
            if (name == "MIPLRawWhiteBalanceEffect")
            {
                name = "MIPLWhiteBalanceEffect";
            }
            if (name == "MIPLRawDevelopCommonEffectID")
            {
                name = "MIPLDevelopCommonEffectID";
            }
            var root = new DictionaryNode
            {
                {"Identifier", new StringNode(name)},
                {"Parameters", SerializeParameter(effects, filterID)}
            };

            return root;
        }

        /// <summary>
        /// Only parameters marked as changed are written, so an effect with no changes gets an
        /// empty Parameters dictionary. Non-linear raw parameters keep their stored Value; all
        /// others store the converted GetValue result.
        /// </summary>
        private DictionaryNode SerializeParameter(IEnumerable<IEffectDTO> parameters, uint filterID)
        {
            var dictionary = new DictionaryNode();

            foreach (var param in parameters)
            {
                if (IsEffectChanged(param))
                {
                    var effectMIPL = (IEffectMIPL)param;
                    double value = 0;
                    if (param.IsNonLinearForRaw)
                    {
                        value = param.Value;
                    }
                    else
                    {
                        value = effectMIPL.GetValue();
                    }
                    dictionary.Add(param.ParamName, SerializeParamValue(value, param.OptionalDataType, effectMIPL.OptionalData, param.OptionalDataInfo, filterID));
                }
            }

            return dictionary;
        }

        private bool IsEffectChanged(IEffectDTO param)
        {
            return ((EffectDTO)param).IsEffectChanged();
        }

        /// <summary>
        /// Every entry stores the optional data type as an integer and the value as a real. Only
        /// named-string, texture and real-array types add an OptionalData node.
        /// </summary>
        private DictionaryNode SerializeParamValue(double value, OptionalDataTypes optionalDataType, object optionalData, object optionalDataInfo, uint filterID)
        {
            var result = new DictionaryNode();
            switch (optionalDataType)
            {
                case OptionalDataTypes.NamedString:
                    result = new DictionaryNode
                    {
                        {"OptionalData", SerializeNamedStringParameter(optionalData, optionalDataInfo, filterID)},
                        {"OptionalDataType", new IntegerNode((int)optionalDataType)},
                        {"Value", new RealNode(value)}
                    };
                    break;

                case OptionalDataTypes.TextureParameter:
                    // Textures are saved together with their preview thumbnail.
                    result = new DictionaryNode
                    {
                        {"OptionalData", new StringNode(SaveTexture(optionalData, filterID, true))},
                        {"OptionalDataType", new IntegerNode((int)optionalDataType)},
                        {"Value", new RealNode(value)}
                    };
                    break;

                case OptionalDataTypes.ArrayReal:
                    result = new DictionaryNode
                    {
                        {"OptionalData", GetArrayNodeFromArrayReal(optionalData)},
                        {"OptionalDataType", new IntegerNode((int)optionalDataType)},
                        {"Value", new RealNode(value)}
                    };
                    break;

                default:
                    result = new DictionaryNode
                    {
                        {"OptionalDataType", new IntegerNode((int)optionalDataType)},
                        {"Value", new RealNode(value)}
                    };
                    break;
            }

            return result;
        }

        /// <summary>
        /// Records the original file name from optionalDataInfo, or an empty string when it is not
        /// a string, together with the path returned by SaveTexture.
        /// </summary>
        private DictionaryNode SerializeNamedStringParameter(object optionalData, object optionalDataInfo, uint filterID)
        {
            var info = optionalDataInfo as string ?? string.Empty;
            var value = optionalData == null ? string.Empty : SaveTexture(optionalData, filterID);
            return new DictionaryNode
            {
                {"MPParameterOptionalDataOrigFileNameKey", new StringNode(info)},
                {"MPParameterOptionalDataPathKey", new StringNode(value)}
            };
        }

        /// <summary>
        /// Copies the file to "&lt;user dir&gt;/resources/&lt;new GUID&gt;&lt;same extension&gt;"
        /// and records (source path, "/resources/&lt;guid&gt;.png") for a source such as
        /// "wood.png". It returns the source path, not the copied one. Non-string or empty input,
        /// or any exception, yields an empty string. If only the thumbnail copy fails, the first
        /// record has already been added.
        /// </summary>
        private string SaveTexture(object optionalData, uint filterID, bool isSaveTumb = false)
        {
            if (!(optionalData is string))
            {
                return string.Empty;
            }

            var path = (string)optionalData;
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var directoryName = "resources";
            var targetDirectory =
                Path.Combine(_pathToUserDirectory, directoryName);
            try
            {
                var fileName = Guid.NewGuid();
                var imagePath = $"{directoryName}\\{fileName}{Path.GetExtension(path)}";
                var previewPath = $"{directoryName}\\{fileName}{FiltersPreviewCollection.FileExtension}";

                Directory.CreateDirectory(targetDirectory);
                var target = Path.Combine(targetDirectory, $"{fileName}{Path.GetExtension(path)}");
                var previewTargetPath = Path.Combine(targetDirectory, fileName + FiltersPreviewCollection.FileExtension);
                File.Copy(path, target);
                ListResources.Add(new Tuple<string, string>(path, "/" + imagePath.Replace("\\", "/")));
                if (isSaveTumb)
                {
                    // The thumbnail source comes from the preview collection resolved from the
                    // container. The recorded key for it is the copied target path, not the
                    // source.
                    File.Copy(Infrastructure.ApplicationEnvironment.IOContainer.Instance.Resolve<FiltersPreviewCollection>().GetFileNameExpanded(path), previewTargetPath);
                    ListResources.Add(new Tuple<string, string>(previewTargetPath, "/" + previewPath.Replace("\\", "/")));
                }

                return path;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only a List&lt;float&gt; is converted; any other object gives an empty array.
        /// </summary>
        private ArrayNode GetArrayNodeFromArrayReal(object arrayReal)
        {
            var result = new ArrayNode();
            if (!(arrayReal is List<float> list))
            {
                return result;
            }

            foreach (var item in list)
            {
                result.Add(new RealNode(item));
            }

            return result;
        }
    }
}
