/*
 * Layout item holding the TabGroup entries read from the JSON groups array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class PopUpTabs : LayoutItem
    {
        [JsonProperty("groups")]
        public List<TabGroup> TabGroups { get; set; }
    }
}
