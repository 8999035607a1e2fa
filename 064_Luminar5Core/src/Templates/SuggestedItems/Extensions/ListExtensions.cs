/*
 * Helpers that draw random items out of a list, removing each one so it cannot be drawn twice, and
 * that collect values into a list per key.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Extensions;

namespace Luminar5.Core.Templates.SuggestedItems.Extensions
{
    internal static class ListExtensions
    {
        public static IEnumerable<TItem> GetRandomItems<TItem>(this List<TItem> source, Random random, int itemsCount)
        {
            var counter = 0;
            // Runs lazily, so items leave the list only as the caller enumerates. It stops after
            // itemsCount draws or when the list is empty, so a one-item list asked for two yields
            // one.
            while (counter < itemsCount && source.TryRemoveRandomItem(random, out var value))
            {
                yield return value;
                counter++;
            }
        }

        public static bool TryRemoveRandomItem<TItem>(this List<TItem> source, Random random, out TItem item)
        {
            item = default!;
            if (source.HasItems())
            {
                // Random.Next excludes its upper bound, so the index falls in 0..Count-1.
                var index = random.Next(0, source.Count);
                item = source[index];
                source.RemoveAt(index);
                return true;
            }

            return false;
        }

        public static void AddOrUpdate<TKey, TVal>(this IDictionary<TKey, List<TVal>> source, TKey key, TVal value)
        {
            if (source.TryGetValue(key, out var item))
            {
                item.Add(value);
            }
            else
            {
                source.Add(key, new List<TVal>() { value });
            }
        }
    }
}
