/*
 * Extends the name-and-path profile record with hash, surface, media and media level strings, all
 * stored exactly as passed.
 */
namespace Luminar.UI.DataModels.Print;

public class RecommendedIccProfileDescription : IccProfileDescription
{
    public string Hash { get; }
    public string Surface { get; }

    public string Media { get; }
    public string MediaLevel { get; }

    public RecommendedIccProfileDescription(string name, string filePath, string hash, string surface, string media, string mediaLevel) : base(name, filePath)
    {
        Hash = hash;
        Surface = surface;
        Media = media;
        MediaLevel = mediaLevel;
    }
}
