/*
 * Holds the fields of a container's config.json. The attributes set the key names for
 * System.Text.Json. LuminarZipArchiveLoader reads the type to choose a loader.
 */
using System.Collections.Generic;

namespace Luminar5.Core.LuminarContainer.Serialization.DataModels
{
    public class ContainerConfig
    {
        #region Properties

        [System.Text.Json.Serialization.JsonPropertyName("identifier")]
        public string Identifier { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public double Version { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("creationDate")]
        public int CreationDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// When the config has no "items" key, this stays null after deserialization.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public List<string> Items { get; set; }

        #endregion Properties
    }
}
