/*
 * Maps an overlay's config.json to objects through Newtonsoft.Json property names, with a nested
 * properties object that holds type, opacity and blend. OverlaysDeserializer.CreateOverlay reads
 * it to build each overlay model.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Overlays.Serialization.DataModels
{
    public class OverlayConfig
    {
        /// <summary>
        /// Must parse as a GUID, or OverlaysDeserializer yields no overlay for this config.
        /// </summary>
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }

        [JsonProperty("size")]
        public string Size { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("previewPath")]
        public string PreviewPath { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("creationDate")]
        public string CreationDate { get; set; }

        [JsonProperty("properties")]
        public OverlayProperties OverlayProperties { get; set; }
    }

    public class OverlayProperties
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Kept as text; OverlaysDeserializer parses it with the invariant culture and falls back
        /// to 0.5 when it is missing or not a number.
        /// </summary>
        [JsonProperty("opacity")]
        public string Opacity { get; set; }

        [JsonProperty("blend")]
        public string Blend { get; set; }
    }
}
