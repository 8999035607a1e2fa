using System.Text.Json.Serialization;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Runtime backend selection for ML models.
/// </summary>
public enum FrameworkConfig
{
    /// <summary>
    /// Numbers follow declaration order, so OpenVINO is the default value.
    /// </summary>
    OpenVINO,
    DirectML,
    AUTO,
    NONE
}

/// <summary>
/// Mutable struct with public fields. Its default is OpenVINO with ForceCpu false.
/// </summary>
public struct ModelRunConfig
{
    public FrameworkConfig FrameworkConfig;

    public bool ForceCpu;
}
