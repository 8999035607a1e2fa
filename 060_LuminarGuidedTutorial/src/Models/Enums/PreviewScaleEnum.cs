using System.Runtime.Serialization;

namespace Luminar.GuidedTutorial.Models.Enums
{
    /// <summary>
    /// Preview image size hint from the manifest.
    /// </summary>
    public enum PreviewScaleEnum
    {
        /// <summary>
        /// Small preview.
        /// </summary>
        [EnumMember(Value = "small")] Small,

        /// <summary>
        /// Medium preview.
        /// </summary>
        [EnumMember(Value = "medium")] Medium,

        /// <summary>
        /// Large preview.
        /// </summary>
        [EnumMember(Value = "large")] Large
    }
}
