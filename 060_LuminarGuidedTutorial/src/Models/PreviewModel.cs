using Luminar.GuidedTutorial.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Preview image shown during a step.
    /// </summary>
    public sealed class PreviewModel
    {
        /// <summary>
        /// Preview size hint.
        /// </summary>
        [JsonProperty("scale")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PreviewScaleEnum Scale { get; set; }

        /// <summary>
        /// Relative path to the preview image.
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
