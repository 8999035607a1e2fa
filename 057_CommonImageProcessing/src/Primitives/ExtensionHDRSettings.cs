namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Bracket merge options of an HDR panorama.
/// </summary>
public class ExtensionHDRSettings
{
}
