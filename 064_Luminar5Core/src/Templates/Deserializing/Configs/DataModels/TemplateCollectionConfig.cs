/*
 * Describes a template collection read from its config.json: the shared fields plus a long
 * description, the template names, a promo flag and a purchase link.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels
{
    internal class TemplateCollectionConfig : BaseConfig, ICollectionConfig
    {
        [JsonProperty("detailedDescription")]
        public string? LongDescription { get; set; }

        /// <summary>
        /// Template names in the order in which they appear in the JSON array.
        /// </summary>
        [JsonProperty("templates")]
        public IReadOnlyList<string>? Templates { get; set; }

        [JsonProperty("promoVersion")]
        public bool IsPromoVersion { get; set; }

        [JsonProperty("purchaseLink")]
        public string? PurchaseLink { get; set; }
    }
}
