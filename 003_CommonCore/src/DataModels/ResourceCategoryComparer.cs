using System;
using System.Collections.Generic;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Orders the categories of resources by name, the user's own ("Custom") after the others.
    /// </summary>
    public class ResourceCategoryComparer : IComparer<string>
    {
        private const string CustomCategory = "Custom";

        public int Compare(string x, string y)
        {
            var isCustomX = string.Equals(x, CustomCategory, StringComparison.OrdinalIgnoreCase);
            var isCustomY = string.Equals(y, CustomCategory, StringComparison.OrdinalIgnoreCase);
            return isCustomX != isCustomY ? isCustomX.CompareTo(isCustomY) : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
