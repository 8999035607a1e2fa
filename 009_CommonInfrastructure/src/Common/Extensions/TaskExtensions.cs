using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Awaits without coming back to the caller's synchronization context.
        /// </summary>
        public static ConfiguredTaskAwaitable FreeContext(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> FreeContext<T>(this Task<T> task) => task.ConfigureAwait(false);

        public static ConfiguredValueTaskAwaitable<T> FreeContext<T>(this ValueTask<T> task) => task.ConfigureAwait(false);

        public static ConfiguredValueTaskAwaitable FreeContext(this ValueTask task) => task.ConfigureAwait(false);

        /// <summary>
        /// Awaits and comes back to the caller's synchronization context.
        /// </summary>
        public static ConfiguredTaskAwaitable KeepContext(this Task task) => task.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable<T> KeepContext<T>(this Task<T> task) => task.ConfigureAwait(true);

        public static ConfiguredValueTaskAwaitable KeepContext(this ValueTask task) => task.ConfigureAwait(true);

        /// <summary>
        /// Lets the task run on without waiting; its failure is observed and dropped.
        /// </summary>
        public static void DontAwait(this Task task)
        {
            task.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Lets the task run on without waiting; its failure goes to the handler, or is observed
        /// and dropped when there is none.
        /// </summary>
        public static void DontAwait(this Task task, Action<Exception> onError)
        {
            task.ContinueWith(t => onError?.Invoke(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Awaits the task from a caller that cannot await, on the caller's context; its failure is logged.
        /// </summary>
        public static async void Await(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// Lets the task run on without waiting; its failure is logged.
        /// </summary>
        public static void DontAwaitLogError(this Task task)
        {
            task.ContinueWith(t => Log.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Waits for the result; a failed task gives the default value, and its error is logged.
        /// </summary>
        public static T GetResultSafe<T>(this Task<T> task)
        {
            try
            {
                return task.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return default;
            }
        }
    }
}
