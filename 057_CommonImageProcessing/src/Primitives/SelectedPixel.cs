namespace Common.ImageProcessing.Primitives;

/// <summary>
/// The colour picked at a point of a layer for color selection.
/// </summary>
public readonly struct SelectedPixel
{
}
