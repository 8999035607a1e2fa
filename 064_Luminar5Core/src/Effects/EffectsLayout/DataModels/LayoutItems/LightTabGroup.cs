/*
 * One group inside LightTabs, bound to an effect and a parameter. As a concrete class it is read
 * by plain property mapping rather than the type switch, while its children still go through the
 * LayoutItem converter.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class LightTabGroup : LayoutItem
    {
        [JsonProperty("effect")]
        public string Effect { get; set; }

        [JsonProperty("parameter")]
        public string Parameter { get; set; }

        [JsonProperty("children")]
        public List<LayoutItem> Children { get; set; }
    }
}
