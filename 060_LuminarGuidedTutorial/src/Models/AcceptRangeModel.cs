using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Acceptable value range for completing a step.
    /// </summary>
    public sealed class AcceptRangeModel
    {
        /// <summary>
        /// Minimum accepted value.
        /// </summary>
        [JsonProperty("min")]
        public float Min { get; set; }

        /// <summary>
        /// Maximum accepted value.
        /// </summary>
        [JsonProperty("max")]
        public float Max { get; set; }
    }
}
