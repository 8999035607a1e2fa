/*
 * Newtonsoft.Json shape for a category description. JSON keys map to properties by the lowercase
 * names given, and keys that are absent leave null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Serialization
{
    public class CategoryConfig
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Kept as raw text; no date parsing is done here.
        /// </summary>
        [JsonProperty("creationDate")]
        public string CreationDate { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("items")]
        public List<string> Items { get; set; }
    }
}
