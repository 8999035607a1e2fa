using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Luminar.GuidedTutorial.Models.Enums
{
    /// <summary>
    /// Tutorial genre (image type variant).
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum GenreEnum
    {
        /// <summary>
        /// Landscape photography.
        /// </summary>
        [EnumMember(Value = "Landscape")] Landscape,

        /// <summary>
        /// Travel photography.
        /// </summary>
        [EnumMember(Value = "Travel")] Travel,

        /// <summary>
        /// Portrait photography.
        /// </summary>
        [EnumMember(Value = "Portrait")] Portrait,

        /// <summary>
        /// Wildlife and nature photography.
        /// </summary>
        [EnumMember(Value = "Wildlife")] Wildlife
    }
}
