/*
 * A titled tab group in the effects layout, with an icon name, a color, a default-selection flag
 * and nested child layout items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class TabGroup : LayoutItem
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("iconName")]
        public string IconName { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("selectedByDefault")]
        public bool SelectedByDefault { get; set; }

        /// <summary>
        /// Typed as the LayoutItem base, so any kind of layout item can be nested here.
        /// </summary>
        [JsonProperty("children")]
        public List<LayoutItem> Children { get; set; }
    }
}
