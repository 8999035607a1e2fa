/*
 * Layout item whose parameter name is read from the JSON key "parameter".
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class AtmosphereDepth : LayoutItem
    {
        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
