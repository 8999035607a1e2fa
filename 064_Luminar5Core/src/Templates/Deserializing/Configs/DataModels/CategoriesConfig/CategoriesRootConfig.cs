/*
 * Root of the categories JSON: a version number and the list of category entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig
{
    public class CategoriesRootConfig : ICategoriesRootConfig
    {
        /// <summary>
        /// Exposes the same list through the interface type. It is null when the JSON has no
        /// "categories" property.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<ICategoryConfig> CategoriesCollection => Categories;

        [JsonProperty("version")]
        public double Version { get; set; }

        [JsonProperty("categories")]
        public List<CategoryConfig>? Categories { get; set; }
    }
}
