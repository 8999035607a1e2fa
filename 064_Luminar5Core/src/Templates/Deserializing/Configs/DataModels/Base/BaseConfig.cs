/*
 * Holds the JSON fields that template configs share, mapped by Newtonsoft attributes. Tags and
 * FileCreationTime are excluded from JSON: Tags is a read-only view of TagsList, and
 * FileCreationTime is filled in by the deserializer from the config file.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base
{
    public abstract class BaseConfig : IConfig
    {
        [JsonIgnore]
        public IReadOnlyCollection<string>? Tags => TagsList;

        [JsonIgnore]
        public DateTime FileCreationTime { get; set; }

        [JsonProperty("identifier")]
        public string? Identifier { get; set; }

        /// <summary>
        /// The creation date is kept as the raw JSON string and is not parsed.
        /// </summary>
        [JsonProperty("creationDate")]
        public string? OriginalCreationDate { get; set; }

        [JsonProperty("version")]
        public double Version { get; set; }

        [JsonProperty("tags")]
        public List<string>? TagsList { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("description")]
        public string? Description { get; set; }
    }
}
