/*
 * Restoration tasks numbered 0 to 3, each with a Description equal to its own name.
 */
using System.ComponentModel;

namespace Common.ImageProcessing.Primitives;

public enum RestorationTask
{
    [Description("Full")]
    Full = 0,
    [Description("Color")]
    Color = 1,
    [Description("Scratches")]
    Scratches = 2,
    [Description("Autodetect")]
    Autodetect = 3,
}
