/*
 * Orders sorted items by ascending Order, then by the greater CreationDate first, then by Name
 * using the invariant culture. If either item is null, the pair compares as equal.
 */
using System;
using System.Collections.Generic;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Deserializing
{
    internal class SortedItemComparer : IComparer<ISortedItem>
    {
        private const int InvertCompare = -1;

        public int Compare(ISortedItem x, ISortedItem y)
        {
            var result = 0;

            if (x != null && y != null)
            {
                if (x.Order != y.Order)
                {
                    result = x.Order.CompareTo(y.Order);
                }
                else if (x.CreationDate != y.CreationDate)
                {
                    // Multiplying by -1 reverses the date comparison. So when Order ties, the item
                    // with the greater CreationDate sorts ahead.
                    result = x.CreationDate.CompareTo(y.CreationDate) * InvertCompare;
                }
                else
                {
                    result = string.Compare(x.Name, y.Name, StringComparison.InvariantCulture);
                }
            }
            
            return result;
        }
    }
}
