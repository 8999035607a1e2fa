using System;
using System.Linq;

namespace Common.Infrastructure.Common.Enumerations
{
    /// <summary>
    /// The values of an enum, read once per enum type, in the order Enum.GetValues gives them; a
    /// value that has a second name is listed once.
    /// </summary>
    public static class EnumValuesCache<TEnum>
        where TEnum : struct
    {
        public static readonly TEnum[] Values = ((TEnum[])Enum.GetValues(typeof(TEnum))).Distinct().ToArray();
    }
}
