/*
 * Forwards each dispatcher call to the WPF dispatcher passed in, so work can be sent to that
 * dispatcher's thread through an interface.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// The UI thread's dispatcher behind IDispatcher.
    /// </summary>
    public class ApplicationDispatcher : IDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public ApplicationDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool CheckAccess() => _dispatcher.CheckAccess();

        /// <summary>
        /// The timer belongs to the wrapped dispatcher, so its ticks run on that dispatcher's
        /// thread.
        /// </summary>
        public DispatcherTimer CreateDispatcherTimer(DispatcherPriority priority) => new DispatcherTimer(priority, _dispatcher);

        /// <summary>
        /// Blocks the caller until the action has run on the dispatcher thread, whereas BeginInvoke
        /// only queues the action and returns.
        /// </summary>
        public void Invoke(Action action) => _dispatcher.Invoke(action);

        public void BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal) =>
            _dispatcher.BeginInvoke(action, priority);

        /// <summary>
        /// Returns the Task of the dispatcher operation, which completes once the action has run.
        /// </summary>
        public Task InvokeAsync(Action action) => _dispatcher.InvokeAsync(action).Task;

        public Task<T> InvokeAsync<T>(Func<T> func) => _dispatcher.InvokeAsync(func).Task;

        public Task InvokeAsync(Action action, DispatcherPriority priority, CancellationToken cancellationToken) =>
            _dispatcher.InvokeAsync(action, priority, cancellationToken).Task;

        public T Invoke<T>(Func<T> func) => _dispatcher.Invoke(func);
    }
}
