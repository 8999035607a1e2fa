/*
 * Layout item for a presets combo box, bound to an effect name and a parameter name.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class PresetsComboBox : LayoutItem
    {
        [JsonProperty("effect")]
        public string Name { get; set; }

        [JsonProperty("parameter")]
        public string ParameterName { get; set; }
    }
}
