/*
 * Layout item for a camera profile control, carrying the raw-effect name and parameter name read
 * from JSON.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class CameraProfile : LayoutItem
    {
        [JsonProperty("effectRAW")]
        public string NameRaw { get; set; }

        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
