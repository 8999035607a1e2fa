/*
 * Holds the parsed effects layout: a map from each filter type to the ordered groups of layout
 * items shown for it.
 */
using System.Collections.Generic;
using Luminar5.Core.Effects.JsonConverters;
using Common.Infrastructure.Enums;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels
{
    public class EffectsLayoutInfo
    {
        /// <summary>
        /// Keys are strings in the JSON. The converter maps them to FilterType and drops names it
        /// cannot map.
        /// </summary>
        [JsonProperty("AdjustmentLayers")]
        [JsonConverter(typeof(DictionaryWithFilterTypeKeyConverter))]
        public Dictionary<FilterType, List<LayoutItemsGroup>> EffectsLayout { get; set; }
    }
}
