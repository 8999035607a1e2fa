namespace Common.ImageProcessing.Primitives;

/// <summary>
/// One pixel read by ICommonImageInfo.GetPixels.
/// </summary>
public readonly struct ColorPickerData
{
}
