/*
 * Wraps a delegate as a queued work item with a priority and an optional id. Running it invokes
 * the delegate and passes the result to OperationCompleted, while whoever runs the item raises the
 * cancel and failure events.
 */
using System;

namespace Common.Core.Tasks.OperationItems
{
    internal class OperationItem<T> : IOperationItem
    {
        private readonly Func<T> _func;

        public event Action<T> OperationCompleted;

        public event Action OperationCanceled;

        public event Action<Exception> OperationFailed;

        public string Id { get; }

        public int Priority { get; internal set; }

        public OperationItem(Action action, int priority)
            : this(ActionToFunc(action), string.Empty, priority)
        {
        }

        public OperationItem(Action action, string id, int priority)
            : this(ActionToFunc(action), id, priority)
        {
        }

        public OperationItem(Func<T> func, int priority)
            : this(func, string.Empty, priority)
        {
        }

        public OperationItem(Func<T> func, string id, int priority)
        {
            _func = func;
            Id = id;
            Priority = priority;
        }

        public void Execute()
        {
            // An exception from the delegate propagates to the caller, and OperationCompleted is
            // then not raised.
            var result = _func.Invoke();
            OperationCompleted?.Invoke(result);
        }

        public void RaiseOperationCanceled()
        {
            OperationCanceled?.Invoke();
        }

        public void RaiseOperationFailed(Exception exception)
        {
            OperationFailed?.Invoke(exception);
        }

        /// <summary>
        /// Lets the action-based constructors share the Func path, so OperationCompleted
        /// subscribers receive default(T).
        /// </summary>
        private static Func<T> ActionToFunc(Action func)
        {
            return () =>
            {
                func();
                return default(T);
            };
        }
    }
}
