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
    FocusDistance
}
