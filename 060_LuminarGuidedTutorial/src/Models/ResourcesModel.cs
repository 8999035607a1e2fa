using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Optional resources declared by a tutorial package.
    /// </summary>
    public sealed class ResourcesModel
    {
        /// <summary>
        /// Relative path to the full-size photo.
        /// </summary>
        [JsonProperty("full_size_photo")]
        public string FullSizePhoto { get; set; }

        /// <summary>
        /// Relative path to the localization files.
        /// </summary>
        [JsonProperty("localizations_path")]
        public string LocalizationsPath { get; set; }

        /// <summary>
        /// Optional preview images shown during steps.
        /// </summary>
        [JsonProperty("previews")]
        public List<PreviewModel> Previews { get; set; }
    }
}
