using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Common.Infrastructure.Common.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
