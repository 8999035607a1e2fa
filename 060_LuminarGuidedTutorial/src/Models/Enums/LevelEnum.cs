using System.Runtime.Serialization;

namespace Luminar.GuidedTutorial.Models.Enums
{
    /// <summary>
    /// Difficulty level of a guided tutorial.
    /// </summary>
    public enum LevelEnum
    {
        /// <summary>
        /// Beginner level.
        /// </summary>
        [EnumMember(Value = "beginner")] Beginner,

        /// <summary>
        /// Intermediate level.
        /// </summary>
        [EnumMember(Value = "intermediate")] Intermediate,

        /// <summary>
        /// Advanced level.
        /// </summary>
        [EnumMember(Value = "advanced")] Advanced
    }
}
