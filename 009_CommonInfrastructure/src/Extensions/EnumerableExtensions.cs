using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Collections.Interfaces;

namespace Common.Infrastructure.Extensions
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static SortedObservableCollection<T> ToSortedObservableCollection<T>(this IEnumerable<T> source, IComparer<T> comparer)
        {
            return new SortedObservableCollection<T>(source, comparer);
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source)
            where T : class
        {
            return source.Where(item => item != null);
        }

        public static List<T> ToSingleItemList<T>(this T item)
        {
            return new List<T> { item };
        }

        /// <summary>
        /// The items with the separator between each two of them.
        /// </summary>
        public static IEnumerable<T> Intersperse<T>(this IEnumerable<T> source, T separator)
        {
            var first = true;
            foreach (var item in source)
            {
                if (!first)
                {
                    yield return separator;
                }

                first = false;
                yield return item;
            }
        }

        public static T[] ToSingleItemArray<T>(this T item)
        {
            return new[] { item };
        }

        /// <summary>
        /// The sequence itself, or an empty one when it is null.
        /// </summary>
        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Whether the sequence is there and holds at least one item.
        /// </summary>
        public static bool HasItems<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        /// <summary>
        /// Whether the sequence is missing or holds no item.
        /// </summary>
        /// <summary>
        /// The items in chunks of the size given, the last one shorter.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            return source.Chunk(chunkSize);
        }

        /// <summary>
        /// A read-only copy of the items; an empty one for none.
        /// </summary>
        public static IExtendedReadOnlyCollection<T> ToExtendedReadOnly<T>(this IEnumerable<T> source)
        {
            return new ExtendedReadOnlyCollection<T>(source.OrEmptyIfNull());
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return !source.HasItems();
        }

        /// <summary>
        /// The items whose key is none of the given keys.
        /// </summary>
        public static IEnumerable<T> Except<T, TKey>(this IEnumerable<T> source, IEnumerable<TKey> keys, System.Func<T, TKey> keySelector)
        {
            var excluded = new HashSet<TKey>(keys);
            return source.Where(item => !excluded.Contains(keySelector(item)));
        }

        /// <summary>
        /// Runs the action on each item that is not null; a null sequence runs nothing.
        /// </summary>
        public static void ForEachNullSafe<T>(this IEnumerable<T> source, System.Action<T> action)
        {
            foreach (var item in source.OrEmptyIfNull().Where(item => item != null))
            {
                action(item);
            }
        }

        /// <summary>
        /// The greatest item by the comparer (the first of equal ones); false for an empty or null
        /// sequence.
        /// </summary>
        public static bool TryGetMax<T>(this IEnumerable<T> source, IComparer<T> comparer, out T max)
        {
            max = default;
            var found = false;
            if (source == null)
            {
                return false;
            }

            foreach (var item in source)
            {
                if (!found || comparer.Compare(item, max) > 0)
                {
                    max = item;
                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        /// Each item with its position in the list, for looking positions up by item; an item that
        /// stands twice keeps its first position.
        /// </summary>
        public static Dictionary<T, int> ToIndexedDictionary<T>(this IEnumerable<T> source)
        {
            var result = new Dictionary<T, int>();
            var index = 0;
            foreach (var item in source.OrEmptyIfNull())
            {
                result.TryAdd(item, index++);
            }

            return result;
        }

        /// <summary>
        /// The results of the asynchronous selector for each item, in the items' order, each
        /// awaited as it is enumerated.
        /// </summary>
        public static async IAsyncEnumerable<TResult> ToAsyncEnumerable<TSource, TResult>(this IEnumerable<TSource> source,
            System.Func<TSource, System.Threading.Tasks.ValueTask<TResult>> selector)
        {
            foreach (var item in source)
            {
                yield return await selector(item).ConfigureAwait(false);
            }
        }
    }
}
