/*
 * Layout item holding the LightTabGroup entries read from the JSON groups array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class LightTabs : LayoutItem
    {
        [JsonProperty("groups")]
        public List<LightTabGroup> TabGroups { get; set; }
    }
}
