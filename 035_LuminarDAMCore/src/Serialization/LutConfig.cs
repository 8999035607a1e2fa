/*
 * Newtonsoft.Json shape pairing a LUT identifier with its path.
 */
using Newtonsoft.Json;

namespace Luminar.DAM.Core.Serialization
{
    public class LutConfig
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
