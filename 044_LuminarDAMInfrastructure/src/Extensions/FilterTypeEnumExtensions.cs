using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.Extensions;

public static class FilterTypeEnumExtensions
{
    /// <summary>
    /// True when flag is set in source. The members below the header filters are sequential values,
    /// not bits, so such a flag is set only when source is that member; a header filter flag is set
    /// when source shares one of its bits. A flag of None always yields false.
    /// </summary>
    public static bool IsSet(this FilterTypeEnum source, FilterTypeEnum flag) =>
        flag < FilterTypeEnum.FiveStarsFilter ? flag != FilterTypeEnum.None && source == flag : (source & flag) != FilterTypeEnum.None;
}
