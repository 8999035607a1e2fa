using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Slider control range for a step.
    /// </summary>
    public sealed class ControlRangeModel
    {
        /// <summary>
        /// Minimum slider value.
        /// </summary>
        [JsonProperty("min")]
        public float Min { get; set; }

        /// <summary>
        /// Maximum slider value.
        /// </summary>
        [JsonProperty("max")]
        public float Max { get; set; }

        /// <summary>
        /// Default slider value.
        /// </summary>
        [JsonProperty("default")]
        public float Default { get; set; }
    }
}
