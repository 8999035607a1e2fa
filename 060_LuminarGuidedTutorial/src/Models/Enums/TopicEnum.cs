using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Luminar.GuidedTutorial.Models.Enums
{
    /// <summary>
    /// Topic tags shown in the topic filter.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TopicEnum
    {
        /// <summary>
        /// Landscape and travel topics.
        /// </summary>
        [EnumMember(Value = "Landscape & Travel")] LandscapeAndTravel,

        /// <summary>
        /// Portrait and people topics.
        /// </summary>
        [EnumMember(Value = "Portrait & People")] PortraitAndPeople,

        /// <summary>
        /// Color and style topics.
        /// </summary>
        [EnumMember(Value = "Color & Style")] ColorAndStyle,

        /// <summary>
        /// Wildlife and nature topics.
        /// </summary>
        [EnumMember(Value = "Wildlife & Nature")] WildlifeAndNature,

        /// <summary>
        /// Professional and advanced topics.
        /// </summary>
        [EnumMember(Value = "Professional")] Professional,

        /// <summary>
        /// Beginner onboarding topics.
        /// </summary>
        [EnumMember(Value = "Get Started")] GetStarted,

        /// <summary>
        /// Creative and AI topics.
        /// </summary>
        [EnumMember(Value = "Creative & AI")] CreativeAI
    }
}
