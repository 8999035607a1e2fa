/*
 * Returns the first, last and largest value of TEnum, all read from the array held by
 * EnumValuesCache<TEnum>.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common.Enumerations;

namespace Common.Infrastructure.Common
{
    public static class EnumHelper<TEnum>
        where TEnum : struct
    {
        public static IEnumerable<TEnum> GetValues()
        {
            return EnumValuesCache<TEnum>.Values;
        }

        public static TEnum GetFirst()
        {
            return EnumValuesCache<TEnum>.Values[0];
        }

        public static TEnum GetLast()
        {
            TEnum[] values = EnumValuesCache<TEnum>.Values;
            // With three cached values, num is 2, the last index.
            int num = values.Length - 1;
            return values[num];
        }

        public static TEnum GetMax()
        {
            // Max compares by underlying value, so it can differ from GetLast when the cached
            // order is not ascending.
            return EnumValuesCache<TEnum>.Values.Max();
        }
    }
}
