using System;
using System.Collections.Generic;

namespace Common.Infrastructure.Comparers
{
    /// <summary>
    /// Compares GUID strings whatever their letter case: "ABC" and "abc" are one key.
    /// </summary>
    public class GuidStringComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);

        public int GetHashCode(string obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
    }
}
