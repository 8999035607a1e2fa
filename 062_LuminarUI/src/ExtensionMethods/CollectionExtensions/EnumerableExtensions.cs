/*
 * Compares two sequences by reference, element by element. It steps both enumerators together and
 * never copies either sequence, so the first mismatch or length difference ends the walk.
 */
using System.Collections.Generic;

namespace Luminar.UI.ExtensionMethods.CollectionExtensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when both sequences hold the same objects (by reference) in the same order.
        /// </summary>
        public static bool AreSameReferencesInOrder<T>(this IEnumerable<T> first, IEnumerable<T> second) where T : class
        {
            // The same instance, including both null, is equal without enumerating anything.
            if (ReferenceEquals(first, second))
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }

            using var left = first.GetEnumerator();
            using var right = second.GetEnumerator();
            while (true)
            {
                var hasLeft = left.MoveNext();
                var hasRight = right.MoveNext();
                // One sequence ending before the other means they differ; for example, [a, b]
                // against [a] fails on the second step.
                if (hasLeft != hasRight)
                {
                    return false;
                }
                if (!hasLeft)
                {
                    return true;
                }
                if (!ReferenceEquals(left.Current, right.Current))
                {
                    return false;
                }
            }
        }
    }
}
