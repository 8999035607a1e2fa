/*
 * A white balance layout item naming an effect, a separate RAW effect from "effectRAW", and a
 * parameter.
 */
using Luminar.Filters.DataModels.Enums;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class WhiteBalance : LayoutItem
    {
        [JsonProperty("effect")]
        public string Name { get; set; }

        [JsonProperty("effectRAW")]
        public string NameRaw { get; set; }

        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
