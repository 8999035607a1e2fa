/*
 * Flag states of an image; None is another name for Unmarked, both zero.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum ImageFlagType
{
    [Description("Unmarked")]
    Unmarked = 0,
    [Description("Favorite")]
    Flagged,
    [Description("Rejected")]
    Rejected,
    None = Unmarked
}
