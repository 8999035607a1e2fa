/*
 * Layout item for a focus distance control, given in JSON only by its parameter name.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class FocusDistance : LayoutItem
    {
        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
