/*
 * Layout item carrying two parameter names, one per axis, mapped from the JSON keys "parameterX"
 * and "parameterY".
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class AtmospherePosition : LayoutItem
    {
        [JsonProperty("parameterX")]
        public string ParameterNameX { get; set; }
        [JsonProperty("parameterY")]
        public string ParameterNameY { get; set; }
    }
}
