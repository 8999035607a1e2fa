namespace Luminar.DAM.Core.Models.Export;

/// <summary>
/// The outcome of publishing photos to a web page: whether some photos could not be exported.
/// </summary>
public class WebPagesShareResult
{
    public string AlbumId { get; set; }

    public bool HasExportErrors { get; set; }
}
