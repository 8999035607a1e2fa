/*
 * Holds one tool's help description read from JSON: a hint text, a link and a video file name.
 */
using Common.Infrastructure.Interfaces.Filters;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsDescription.DataModels
{
    public class DescriptionInfo : IDescriptionInfo
    {

        /// <summary>
        /// Unlike the other two keys, this JSON key is written in lower camel case.
        /// </summary>
        [JsonProperty("videoName")]
        public string VideoName { get; set; }

        [JsonProperty(nameof(Hint))]
        public string Hint { get; set; }

        [JsonProperty(nameof(Link))]
        public string Link { get; set; }
    }
}
