namespace Common.ImageProcessing.Primitives;

/// <summary>
/// One pixel read by ICommonImageInfo.GetPixels: where it is and its colour.
/// </summary>
public readonly record struct ColorPickerData(IntPoint Point, PixelRGBFloat Color);
