/*
 * Model for the custom-groups JSON: each tab identifier maps to a list of filter name strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class CustomFiltersGroups
    {
        [JsonProperty("CustomGroups")]
        public Dictionary<TabIdentifierEnum, List<string>> CustomGroups { get; set; }
    }
}
