using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Common.Infrastructure.Extensions
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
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
    }
}
