/*
 * How a raw and JPG pair is shown: both separately, raw only, or JPG only.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum RawJpgPairDisplayOptions
{
    [Description("Show Separately")] Both,
    [Description("Show Raw Only")] RawOnly,
    [Description("Show JPG Only")] JpgOnly
}
