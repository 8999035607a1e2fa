/*
 * Layout item bound to one effect parameter, which the layout converter builds for items of type
 * Parameter, with effect, raw-effect and parameter names.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    internal class Effect : LayoutItem
    {
        [JsonProperty("effect")]
        public string Name { get; set; }

        [JsonProperty("effectRAW")]
        public string NameRaw { get; set; }

        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
