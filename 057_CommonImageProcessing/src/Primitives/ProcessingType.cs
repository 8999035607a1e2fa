namespace Common.ImageProcessing.Primitives;

/// <summary>
/// The first item of ToolProcessingStatusChanged and SetEditStatusChanged.
/// </summary>
public enum ProcessingType
{
    AddEdit, 
    SetParameter,
    ApplyPreset,
    SetContext,
    SetCurrentEdit,
    RestoreState,
    CPUEffectUpdateGlobalization,
    DepthMask,
    FocusDistance,
    // A tool's own processing, which no layer status names.
    Tool,
    // Rendering an image for export, or its watermark.
    Export,
    // The names the image composer and the layers use.
    Edit = AddEdit,
    ImageRendering = RestoreState,
    SettingPreset = ApplyPreset,
    UpdatingRegion = SetContext
}
