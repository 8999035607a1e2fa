namespace Luminar.DAM.Gallery.VIewModels;

/// <summary>
/// The page that the web pages window shows.
/// </summary>
public enum WebPageKind
{
    /// <summary> The new web page's info, before its photos are published. </summary>
    Info,
    /// <summary> Photos being published to an existing web page. </summary>
    Upload,
    /// <summary> The published web page. </summary>
    Preview
}
