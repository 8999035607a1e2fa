namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A preset to apply or check against the locked tools.
/// </summary>
public class PresetSettings
{
}
