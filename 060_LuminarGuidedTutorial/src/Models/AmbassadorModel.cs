using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Ambassador metadata for a tutorial.
    /// </summary>
    public sealed class AmbassadorModel
    {
        /// <summary>
        /// Display name of the ambassador.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Relative path to the ambassador avatar.
        /// </summary>
        [JsonProperty("avatar_path")]
        public string AvatarPath { get; set; }
    }
}
