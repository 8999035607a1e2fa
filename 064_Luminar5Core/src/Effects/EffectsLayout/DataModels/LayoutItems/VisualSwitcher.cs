/*
 * A layout item that carries one parameter name from the JSON "parameter" key.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class VisualSwitcher : LayoutItem
    {
        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
