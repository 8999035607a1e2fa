using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Common.Infrastructure.DataModels.Abstract;

namespace Common.Infrastructure.Common.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// The items as they are taken, each told to the reporter; taking stops when the token is
        /// cancelled.
        /// </summary>
        public static IEnumerable<T> WithProgressReporting<T>(this IEnumerable<T> source, ProgressReporter progressReporter, CancellationToken token)
        {
            foreach (T item in source)
            {
                token.ThrowIfCancellationRequested();
                yield return item;
                progressReporter?.ReportProgress(1);
            }
        }
    }
}
