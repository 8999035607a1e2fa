using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Target configuration for a slider step.
    /// </summary>
    public sealed class TargetModel
    {
        /// <summary>
        /// Starting slider value for the step.
        /// </summary>
        [JsonProperty("from_value")]
        public float FromValue { get; set; }

        /// <summary>
        /// Ideal target value.
        /// </summary>
        [JsonProperty("target_value")]
        public float TargetValue { get; set; }

        /// <summary>
        /// Control range of the slider.
        /// </summary>
        [JsonProperty("control_range")]
        public ControlRangeModel ControlRange { get; set; }

        /// <summary>
        /// Accepted range for step completion.
        /// </summary>
        [JsonProperty("accept_range")]
        public AcceptRangeModel AcceptRange { get; set; }
    }
}
