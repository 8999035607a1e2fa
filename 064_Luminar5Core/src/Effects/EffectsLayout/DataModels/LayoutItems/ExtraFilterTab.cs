/*
 * An extra titled tab inside a layout group whose children are further groups of layout items, so
 * groups can nest.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class ExtraFilterTab
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("children")]
        public List<LayoutItemsGroup> Children { get; set; }
    }
}
