/*
 * Wraps an asynchronous action as a Prism command that blocks re-entry while its task runs.
 * Callers use ExecuteAsync, and WPF uses Execute and CanExecute; both paths reach the same
 * CanExecute check. RaiseCanExecuteChanged fires whenever the running flag or the stored async
 * answer changes, so bound controls query again. With an async check, every CanExecute query
 * starts a fresh check and returns the answer stored by an earlier one.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;

namespace Common.MVVM.Commands
{
    /// <summary>
    /// A command whose action runs asynchronously. It cannot run again while it runs; the action's
    /// failure goes to the handler given, else on to the caller. Its availability may be a check
    /// that answers later: the command then holds the last answer and says when it changes.
    /// </summary>
    public class AsyncCommand : DelegateCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly Func<Task<bool>> _canExecuteAsync;
        private readonly Action<Exception> _onError;
        private bool _isExecuting;
        /// <summary>
        /// Starts false, so a command with an async check reports unavailable until a check first
        /// completes with true.
        /// </summary>
        private bool _lastAsyncAnswer;

        public AsyncCommand(Func<Task> execute)
            : this(execute, (Func<bool>)null, null)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public AsyncCommand(Func<Task> execute, Action<Exception> onError)
            : this(execute, (Func<bool>)null, onError)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, Action<Exception> onError)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _onError = onError;
        }

        public AsyncCommand(Func<Task> execute, Func<Task<bool>> canExecuteAsync, Action<Exception> onError)
            : this(execute, (Func<bool>)null, onError)
        {
            _canExecuteAsync = canExecuteAsync;
        }

        public bool IsExecuting => _isExecuting;

        public bool CanExecute()
        {
            if (_isExecuting)
            {
                return false;
            }

            if (_canExecuteAsync != null)
            {
                AskCanExecuteAsync();
                // Example: the first query returns false and starts a check; it answers true, the
                // stored answer flips and the change is raised; the next query returns true and
                // starts another check, which raises nothing if it also answers true.
                return _lastAsyncAnswer;
            }

            return _canExecute?.Invoke() ?? true;
        }

        public async Task ExecuteAsync()
        {
            if (!CanExecute())
            {
                return;
            }

            // Set and announced before awaiting, so a second ExecuteAsync call or a bound control
            // sees false for the whole run.
            _isExecuting = true;
            RaiseCanExecuteChanged();
            // Without a handler the catch does not match, and the exception leaves ExecuteAsync
            // after the finally block has reset the flag.
            try
            {
                await _execute();
            }
            catch (Exception exception) when (_onError != null)
            {
                _onError(exception);
            }
            finally
            {
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        protected override async void Execute(object parameter)
        {
            await ExecuteAsync();
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        private void AskCanExecuteAsync()
        {
            _canExecuteAsync().ContinueWith(task =>
            {
                // A faulted or cancelled check counts as false.
                var answer = task.Status == TaskStatus.RanToCompletion && task.Result;
                if (answer != _lastAsyncAnswer)
                {
                    _lastAsyncAnswer = answer;
                    RaiseCanExecuteChanged();
                }
            }, TaskScheduler.Default);
        }
    }
}
