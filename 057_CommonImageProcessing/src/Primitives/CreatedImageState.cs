using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// An edit state produced by the composer or a state conversion; null when none was made.
/// </summary>
public class CreatedImageState
{
    /// <summary>
    /// The state's file, which the catalogue records as the state's name.
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    /// The resource files the state uses, relative to the catalogue's resources folder.
    /// </summary>
    public List<string> Resources { get; set; }

    /// <summary>
    /// The image as the state renders it, for the state's preview.
    /// </summary>
    public ICommonImageInfo Image { get; set; }
}
