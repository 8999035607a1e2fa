/*
 * JSON shape of a purchased collection's config, read with Newtonsoft.Json from lowercase keys.
 * The loader uses Identifier as the category folder name.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing
{
    public class PurchasedConfig
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("version")]
        public double Version { get; set; }
    }
}
