/*
 * A titled group of layout items for one filter, with flags for whether it can expand and starts
 * expanded, and an optional extra tab that nests more groups.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels
{
    public class LayoutItemsGroup
    {
        [JsonProperty("expandable")]
        public bool IsExpandable { get; set; }

        [JsonProperty("expanded")]
        public bool IsExpanded { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Nested lists of layout items. An entry the layout converter cannot map comes back as
        /// null, and the whole property may also be null.
        /// </summary>
        [JsonProperty("children")]
        [AllowNull]
        public List<List<LayoutItem>> Children { get; set; }

        [JsonProperty("extraFilterTab")]
        public ExtraFilterTab ExtraFilterTab { get; set; }
    }
}
