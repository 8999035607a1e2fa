using System.Runtime.Serialization;

namespace Luminar.GuidedTutorial.Models.Enums
{
    /// <summary>
    /// Guided tutorial step action type from the manifest.
    /// </summary>
    public enum StepTypeEnum
    {
        /// <summary>
        /// Opens an edit tool panel in the editor.
        /// </summary>
        [EnumMember(Value = "open_tool")] OpenTool,

        /// <summary>
        /// Selects a section inside an open tool.
        /// </summary>
        [EnumMember(Value = "select_section")] SelectSection,

        /// <summary>
        /// Interactive slider control.
        /// </summary>
        [EnumMember(Value = "slider")] Slider,

        /// <summary>
        /// Interactive button control.
        /// </summary>
        [EnumMember(Value = "button")] Button,

        /// <summary>
        /// Selects a value from a picker.
        /// </summary>
        [EnumMember(Value = "select_value")] SelectValue,

        /// <summary>
        /// Selects a resource.
        /// </summary>
        [EnumMember(Value = "select_resource")] SelectResource,

        /// <summary>
        /// Selects a preset.
        /// </summary>
        [EnumMember(Value = "select_preset")] SelectPreset,

        /// <summary>
        /// Selects the crop tool's aspect ratio preset.
        /// </summary>
        [EnumMember(Value = "select_crop_ratio")] SelectCropRatio,

        /// <summary>
        /// Opens the resource picker.
        /// </summary>
        [EnumMember(Value = "open_resource_picker")] OpenResourcePicker,
        
        /// <summary>
        /// Selects a resource category in the picker library.
        /// </summary>
        [EnumMember(Value = "select_resource_category")] SelectResourceCategory
    }
}
