using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.Extensions;

public static class FilterTypeEnumExtensions
{
    /// <summary>
    /// True when source and flag share at least one bit. A flag of None always yields false.
    /// </summary>
    public static bool IsSet(this FilterTypeEnum source, FilterTypeEnum flag) => (source & flag) != FilterTypeEnum.None;
}
