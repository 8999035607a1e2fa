namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Where and under which name CreatePreset saves a new preset.
/// </summary>
public class SavePresetSettings
{
}
