using System;
using System.Threading;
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

        /// <summary>
        /// A timer whose ticks run on this dispatcher's thread.
        /// </summary>
        DispatcherTimer CreateDispatcherTimer(DispatcherPriority priority);

        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);

        Task InvokeAsync(Action action, DispatcherPriority priority, CancellationToken cancellationToken);

        Task InvokeAsync(Action action, DispatcherPriority priority) => InvokeAsync(action, priority, CancellationToken.None);

        T Invoke<T>(Func<T> func);
    }
}
