/*
 * JSON model of a category configuration. Identifier, version, creation date and type are kept as
 * raw strings, along with a list of item strings, all mapped by lower-camel property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Overlays.Serialization.DataModels
{
    public class CategoryConfig
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("creationDate")]
        public string CreationDate { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("items")]
        public List<string> Items { get; set; }
    }
}
