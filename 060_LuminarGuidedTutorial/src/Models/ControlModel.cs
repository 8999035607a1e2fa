using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// UI control definition for slider or button steps.
    /// </summary>
    public sealed class ControlModel
    {
        /// <summary>
        /// Localization key for the control label.
        /// </summary>
        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// Editor control id, when targeting an existing tool control.
        /// </summary>
        [JsonProperty("effect_id")]
        public string EffectId { get; set; }

        /// <summary>
        /// Parameter name, when targeting a runtime adjustment attribute.
        /// </summary>
        [JsonProperty("parameter")]
        public string Parameter { get; set; }

        /// <summary>
        /// Feature name for button steps.
        /// </summary>
        [JsonProperty("feature")]
        public string Feature { get; set; }

        /// <summary>
        /// Target value for button steps.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Target aspect ratio for <see cref="Enums.StepTypeEnum.SelectCropRatio"/> crop steps.
        /// </summary>
        [JsonProperty("ratio")]
        public string Ratio { get; set; }
    }
}
