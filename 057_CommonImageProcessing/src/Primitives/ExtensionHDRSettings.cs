namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Bracket merge options of an HDR panorama.
/// </summary>
public class ExtensionHDRSettings
{
    public ExtensionHDRSettings()
    {
    }

    /// <summary>
    /// The ghost reduction's reference photo and amount are indexes into the bracket and into the
    /// amounts offered.
    /// </summary>
    public ExtensionHDRSettings(bool ghostReduction, int deghostReferenceImageIndex, int deghostAmountIndex, bool autoAlignment)
    {
        GhostReduction = ghostReduction;
        DeghostReferenceImageIndex = deghostReferenceImageIndex;
        DeghostAmountIndex = deghostAmountIndex;
        AutoAlignment = autoAlignment;
    }

    public bool GhostReduction { get; }

    public int DeghostReferenceImageIndex { get; }

    public int DeghostAmountIndex { get; }

    public bool AutoAlignment { get; }
}
