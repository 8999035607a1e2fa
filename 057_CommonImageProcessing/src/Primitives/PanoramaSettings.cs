namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Lens corrections a panorama is stitched with.
/// </summary>
public class PanoramaSettings
{
    public PanoramaSettings()
    {
    }

    public PanoramaSettings(bool distortionCorrection, bool devignette, bool chromaticAberrationReduction)
    {
        DistortionCorrection = distortionCorrection;
        Devignette = devignette;
        ChromaticAberrationReduction = chromaticAberrationReduction;
    }

    public bool DistortionCorrection { get; }

    public bool Devignette { get; }

    public bool ChromaticAberrationReduction { get; }
}
