using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        bool CheckAccess();

        void Invoke(Action action);

        void BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal);

        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);

        T Invoke<T>(Func<T> func);
    }
}
