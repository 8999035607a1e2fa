/*
 * Works out which filters and tool names are locked. It bases this on the filters the extensions
 * manager reports available and on whether lite-version mode is on. The constructor starts with
 * every paid filter (feature plus extension) locked and hooks the licence and install events. Both
 * events lead to SetInstalledFilters, which rebuilds the lists and replaces each published list
 * only when its contents differ. NotSupportedFiltersUpdated fires when the filter list changes or
 * tutorial tools are set, not when only the tool-name lists change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Common.Web.Licensing;

namespace Luminar.Filters.Models
{
    public class FiltersAvailabilityProvider : IFiltersAvailabilityProvider
    {
        private readonly IExtensionsManager _extensionsManager;
        private bool _isLiteVersion;
        /// <summary>
        /// This initial value is replaced in the constructor by the union of the feature and
        /// extension maps.
        /// </summary>
        private readonly Dictionary<FilterType, List<string>> _paidToolsNames = new();
        private readonly Dictionary<FilterType, List<string>> _extensionToolsNames = new()
        {
            { FilterType.DenoiseAI, [ "DenoiseAIRaw", "DenoiseAI" ] },
            { FilterType.DeblurAI, [ "DeblurAI" ] },
            { FilterType.AIMagicLighting, [ "MagicLightsEffect" ] }
        };
        private readonly Dictionary<FilterType, List<string>> _featureToolsNames = new()
        {
            { FilterType.AIFaceDepth, [ "AIFaceDepthEffect" ] },
            { FilterType.NewNeonLights, [ "NewNeonLightEffect" ] },
            { FilterType.ColorTransfer, [ "ColorTransferEffect" ] }
        };

        /// <summary>
        /// Merged into the candidates only while the lite flag is set; its last five entries repeat
        /// keys already held in the paid maps.
        /// </summary>
        private readonly Dictionary<FilterType, List<string>> _liteVersionToolsNames = new()
        {
            { FilterType.AIEnhanceAdjustmentLayer, ["AIEnhanceAdjustmentLayer"] },
            { FilterType.AIStructureEffect, ["AIStructureEffect"] },
            { FilterType.LandscapeEnhancer, ["LandscapeEnhancerAdjustmentLayer"] },
            { FilterType.VirtualFlashLight, ["VirtualFlashLightEffect"] },
            { FilterType.AIFog, ["AIFogEffect"] },
            { FilterType.SunLightRaysAdjustmentLayer, ["SunLightRaysAdjustmentLayer"] },
            { FilterType.AIBokeh, ["AIBokehEffect"] },
            { FilterType.FaceEnhancer, ["FaceEnhancer_vn0_Effect"] },
            { FilterType.SlimPeople, ["SlimPeople_vn0_Effect"] },
            { FilterType.ColorEnhancerAdjustmentLayer, ["ColorEnhancerAdjustmentLayer"] },
            { FilterType.ProContrast, ["ProContrastAdjustmentLayer"] },
            { FilterType.WaterAIEffect, ["WaterAIEffect"] },
            { FilterType.BlueHourEffect, ["BlueHourEffect"] },

            { FilterType.AIFaceDepth, [ "AIFaceDepthEffect" ] },
            { FilterType.NewNeonLights, [ "NewNeonLightEffect" ] },
            { FilterType.ColorTransfer, [ "ColorTransferEffect" ] },
            { FilterType.AIMagicLighting, [ "MagicLightsEffect" ] },
            { FilterType.DepthVolume, ["DepthVolumeEffect"] }
        };

        public IReadOnlyList<FilterType> NotSupportedFilters { get; private set; }
        public IReadOnlyList<string> NotSupportedToolsNames { get; private set; }
        public IReadOnlyList<string> NotSupportedExtensionToolsNames { get; private set; }
        public IReadOnlyList<string> NotSupportedFeatureToolsNames { get; private set; }
        public IReadOnlyList<FilterType> NotSupportedLiteVersionFilters { get; private set; }

        public event Action NotSupportedFiltersUpdated;

        private IReadOnlyCollection<string> _tutorialToolIds;

        public FiltersAvailabilityProvider(IExtensionsManager extensionsManager, ILicenseChecker licenseChecker)
        {
            _extensionsManager = extensionsManager;
            // ToDictionary throws if the feature and extension maps share a key; the shown entries
            // do not share any.
            _paidToolsNames = _featureToolsNames.Concat(_extensionToolsNames).ToDictionary(pair => pair.Key, pair => pair.Value);
            // Until an install or licence event arrives, every paid filter and all of its tool
            // names are treated as not supported.
            NotSupportedFilters = _paidToolsNames.Keys.ToList();
            NotSupportedToolsNames = _paidToolsNames.Values.SelectMany(x => x).ToList();
            NotSupportedExtensionToolsNames = _extensionToolsNames.Values.SelectMany(x => x).ToList();
            NotSupportedFeatureToolsNames = _featureToolsNames.Values.SelectMany(x => x).ToList();
            NotSupportedLiteVersionFilters = [];
            NotSupportedFiltersUpdated?.Invoke();

            licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;
            extensionsManager.FiltersInstalled += OnFiltersInstalled;
        }

        /// <summary>
        /// Stores the ids and notifies subscribers so they re-read availability.
        /// </summary>
        public void SetTutorialTools(IReadOnlyCollection<string> toolIds)
        {
            _tutorialToolIds = toolIds;
            NotSupportedFiltersUpdated?.Invoke();
        }

        /// <summary>
        /// This program has one variant of each filter: the filter itself.
        /// </summary>
        public FilterType GetActiveFilterType(FilterType filterType)
        {
            return filterType;
        }

        /// <summary>
        /// The crop's variants (extend, the water's crop) are all offered as the one crop tool.
        /// </summary>
        public FilterType GetActiveCropFilterType()
        {
            return FilterType.Crop;
        }

        private void OnIsLiteVersionChanged(bool isLiteVersion)
        {
            _isLiteVersion = isLiteVersion;
            // A licence change recomputes with the current installed list, because the lite flag
            // widens the candidate set.
            OnFiltersInstalled();
        }

        private void OnFiltersInstalled()
        {
            SetInstalledFilters(_extensionsManager.FiltersAvailableList);
        }

        private void SetInstalledFilters(IReadOnlyList<FilterType> installedFilters)
        {
            // These are copies, so lite entries added below never reach the stored maps between
            // calls.
            var allToolsNames = new Dictionary<FilterType, List<string>>(_paidToolsNames);
            var allFeatureToolsNames = new Dictionary<FilterType, List<string>>(_featureToolsNames);
            NotSupportedLiteVersionFilters = [];

            if (_isLiteVersion)
            {
                _liteVersionToolsNames.ForEachNullSafe(x =>
                {
                    // TryAdd keeps the existing list for a key already present, so AIFaceDepth
                    // keeps the list from the feature map.
                    allToolsNames.TryAdd(x.Key, x.Value);
                    allFeatureToolsNames.TryAdd(x.Key, x.Value);
                });
            }

            // Example (not lite): with installed = [DeblurAI], the other five paid filters stay
            // locked, with every tool name except "DeblurAI".
            var notSupportedFilters = allToolsNames.Keys.Except(installedFilters.OrEmptyIfNull()).ToList();

            var notSupportedToolsNames = GetNotSupportedTools(notSupportedFilters, allToolsNames);
            // Extension names are looked up in the unwidened extension map, while feature names
            // use the feature map widened with lite entries.
            var notSupportedExtensionToolsNames = GetNotSupportedTools(notSupportedFilters, _extensionToolsNames);
            var notSupportedFeatureToolsNames = GetNotSupportedTools(notSupportedFilters, allFeatureToolsNames);
            if (_isLiteVersion)
            {
                // In lite mode the filter list is rebuilt. It holds every lite filter whether
                // installed or not, followed by the extension filters that are still not installed
                // and not already in that list. The tool-name lists above are not rebuilt.
                var extensionFilters = GetNotSupportedFilters(notSupportedFilters, _extensionToolsNames);
                var filters = _liteVersionToolsNames.Keys.ToList();
                filters.AddRange(extensionFilters.Except(filters));
                notSupportedFilters = filters;
                NotSupportedLiteVersionFilters = filters;
            }

            // SequenceEqual is order-sensitive, so the same names in a different order still
            // replace the list.
            if (!NotSupportedToolsNames.SequenceEqual(notSupportedToolsNames))
            {
                NotSupportedToolsNames = notSupportedToolsNames;
            }

            if (!NotSupportedExtensionToolsNames.SequenceEqual(notSupportedExtensionToolsNames))
            {
                NotSupportedExtensionToolsNames = notSupportedExtensionToolsNames;
            }

            if (!NotSupportedFeatureToolsNames.SequenceEqual(notSupportedFeatureToolsNames))
            {
                NotSupportedFeatureToolsNames = notSupportedFeatureToolsNames;
            }

            if (!NotSupportedFilters.SequenceEqual(notSupportedFilters))
            {
                NotSupportedFilters = notSupportedFilters;
                // Only a change in the filter list raises the event; the tool-name lists update
                // without it.
                NotSupportedFiltersUpdated?.Invoke();
            }
        }

        /// <summary>
        /// Joins the name lists of each given filter found in the map, in the order of
        /// notSupportedFilters; filters missing from the map add nothing.
        /// </summary>
        private List<string> GetNotSupportedTools(List<FilterType> notSupportedFilters, Dictionary<FilterType, List<string>> tools)
        {
            var result = new List<string>();
            foreach (var filterType in notSupportedFilters)
            {
                if (tools.TryGetValue(filterType, out var value))
                {
                    result = result.Concat(value).ToList();
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps, in their order, the given filters that are keys of the map.
        /// </summary>
        private List<FilterType> GetNotSupportedFilters(List<FilterType> notSupportedFilters, Dictionary<FilterType, List<string>> tools)
        {
            var result = new List<FilterType>();
            foreach (var filterType in notSupportedFilters)
            {
                if (tools.ContainsKey(filterType))
                {
                    result.Add(filterType);
                }
            }
            return result;
        }
    }
}
