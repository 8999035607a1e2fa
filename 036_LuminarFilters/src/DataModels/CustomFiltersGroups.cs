/*
 * Holds custom filter groups for JSON, mapping each group key to a list of strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar.Filters.DataModels
{
    public class CustomFiltersGroups
    {
        [JsonProperty("CustomGroups")]
        public Dictionary<string, List<string>> CustomGroups { get; set; }
    }
}
