using System.ComponentModel;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Display text comes from the Description attribute, not the member name.
/// </summary>
public enum UpscaleType
{
    [Description("Universal")]
    Gan,
    [Description("Experimental")]
    Universal,
    // The name the upscale tool gives its default model.
    Natural = Gan,
    // The name the plug-in's upscale view gives the same default model.
    Standard = Gan
}
