using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Localizable instruction shown in the step card.
    /// </summary>
    public sealed class InstructionModel
    {
        /// <summary>
        /// Localization key for the instruction title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Localization key for the instruction body.
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }
    }
}
