/*
 * One category entry: the shared config fields, an integer modification date and the identifiers
 * of its collections.
 */
using System.Collections.Generic;
using System.Linq;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig
{
    public class CategoryConfig : BaseConfig, ICategoryConfig
    {
        /// <summary>
        /// Parameterless constructor used by the JSON deserializer.
        /// </summary>
        public CategoryConfig()
        {
        }

        /// <summary>
        /// Copies the sequence into a new list; a null collections argument makes ToList throw
        /// ArgumentNullException.
        /// </summary>
        public CategoryConfig(string identifier, IEnumerable<string> collections)
        {
            Identifier = identifier;
            Collections = collections.ToList();
        }

        [JsonProperty("modificationDate")]
        public int ModificationDate { get; set; }

        [JsonProperty("collections")]
        public List<string>? Collections { get; set; }
    }
}
