/*
 * A layout item holding tab groups, read from the JSON "groups" array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class Tabs : LayoutItem
    {
        [JsonProperty("groups")]
        public List<TabGroup> TabGroups { get; set; }

    }
}
