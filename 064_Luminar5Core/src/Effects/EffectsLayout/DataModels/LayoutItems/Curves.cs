/*
 * Layout item for a curves control whose JSON children are each read as an Effect item.
 */
using System.Collections.Generic;
using Luminar5.Core.Effects.JsonConverters;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    internal class Curves : LayoutItem
    {
        [JsonProperty("children")]
        public List<Effect> Children { get; set; }
    }
}
