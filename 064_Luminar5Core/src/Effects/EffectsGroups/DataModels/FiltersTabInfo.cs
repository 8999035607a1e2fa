/*
 * Model for one tab entry in the effects groups JSON, with each property bound by name to its JSON
 * key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class FiltersTabInfo
    {
        #region Properties (5)

        [JsonProperty("Identifier")]
        public TabIdentifierEnum Identifier {
            get; set;
        }

        [JsonProperty("Type")]
        public string Type {
            get; set;
        }

        /// <summary>
        /// Filter entries of this tab; the filters provider reads their Identifier values in this
        /// order and drops any that are FTUnknown.
        /// </summary>
        [JsonProperty("Items")]
        public List<FilterInfo> Items {
            get; set;
        }

        [JsonProperty("Hint")]
        public string Hint {
            get; set;
        }

        [JsonProperty("ImageName")]
        public string ImageName {
            get; set;
        }

        [JsonProperty("EditButtonName")]
        public string EditButtonName
        {
            get; set;
        }

        #endregion //Properties
    }
}
