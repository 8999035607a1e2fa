/*
 * Color labels an image can carry; Uncolored is zero, the default.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum ImageColorType
{
    [Description("None")]
    Uncolored = 0,
    Red,
    Yellow,
    Green,
    Blue,
    Purple
}
