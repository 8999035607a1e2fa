using System;

namespace Common.Infrastructure.ApplicationEnvironment
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action at once on the UI thread, else waits while the UI thread runs it.
        /// </summary>
        public static void InvokeIfNecessary(this IDispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
