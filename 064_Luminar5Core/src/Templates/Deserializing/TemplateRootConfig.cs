/*
 * Holds a template's name and uuid as read from JSON, mapped from the lowercase "name" and "uuid"
 * keys by Newtonsoft attributes.
 */
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing
{
    public class TemplateRootConfig
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("uuid")]
        public string Uuid { get; set; }
    }
}
