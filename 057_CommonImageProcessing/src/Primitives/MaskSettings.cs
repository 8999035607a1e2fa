namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Feather, expand and density of a layer or edit mask, as the composer reports them.
/// </summary>
public readonly struct MaskSettings
{
}
