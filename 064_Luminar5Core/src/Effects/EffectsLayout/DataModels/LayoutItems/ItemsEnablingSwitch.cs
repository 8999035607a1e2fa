/*
 * Layout item for a titled switch bound to an effect and a parameter. It holds child layout items,
 * and each child is read through the LayoutItem converter, so an unknown child becomes a null
 * entry.
 */
using System.Collections.Generic;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class ItemsEnablingSwitch : LayoutItem
    {
        [JsonProperty("effect")]
        public string Name { get; set; }

        [JsonProperty("parameter")]
        public string ParameterName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("children")]
        public List<LayoutItem> Children { get; set; }
    }
}
