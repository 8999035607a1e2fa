using Luminar.GuidedTutorial.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// One user action inside a chapter.
    /// </summary>
    public sealed class StepModel
    {
        /// <summary>
        /// Step identifier inside the chapter.
        /// </summary>
        [JsonProperty("step_id")]
        public string StepId { get; set; }

        /// <summary>
        /// Step action type.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public StepTypeEnum Type { get; set; }

        /// <summary>
        /// Edit tool id used by the step.
        /// </summary>
        [JsonProperty("tool_id")]
        public string ToolId { get; set; }

        /// <summary>
        /// Instruction shown to the user.
        /// </summary>
        [JsonProperty("instruction")]
        public InstructionModel Instruction { get; set; }

        /// <summary>
        /// Control definition for slider or button steps.
        /// </summary>
        [JsonProperty("control")]
        public ControlModel Control { get; set; }

        /// <summary>
        /// Target range metadata for slider steps.
        /// </summary>
        [JsonProperty("target")]
        public TargetModel Target { get; set; }
    }
}
