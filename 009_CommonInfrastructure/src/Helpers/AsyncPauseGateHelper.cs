/*
 * Waiters share one task-completion source, which is swapped and completed under a lock. The first
 * of nested Pause calls installs an unfinished source, and either the matching last Resume or any
 * ForceResume completes it. WaitAsync returns whichever task is current at the time.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Common.Infrastructure.Helpers
{
    /// <summary>
    /// A gate that background work waits at: paused, it holds the work until it is resumed as often
    /// as it was paused, or forced open.
    /// </summary>
    public class AsyncPauseGateHelper
    {
        private readonly object _sync = new object();
        private TaskCompletionSource _opened = CreateOpened();
        private int _pauseCount;

        public void Pause()
        {
            lock (_sync)
            {
                // Only the first pause creates a new source. After Pause, Pause the count is 2;
                // one Resume leaves 1 and the gate shut, and the second Resume opens it.
                if (_pauseCount++ == 0)
                {
                    // Asynchronous continuations keep awaiting code from running inline on the
                    // resuming thread while the lock is held.
                    _opened = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        public void Resume()
        {
            lock (_sync)
            {
                // Extra Resume calls at count 0 do nothing, so the count never goes negative.
                if (_pauseCount > 0 && --_pauseCount == 0)
                {
                    _opened.TrySetResult();
                }
            }
        }

        public void ForceResume()
        {
            lock (_sync)
            {
                _pauseCount = 0;
                // TrySetResult is used because the source is already complete when nothing is
                // paused; SetResult would throw in that case.
                _opened.TrySetResult();
            }
        }

        public Task WaitAsync(CancellationToken token)
        {
            Task opened;
            lock (_sync)
            {
                opened = _opened.Task;
            }
            // Awaited outside the lock. Cancelling the token ends only this wait and leaves the
            // gate unchanged.
            return opened.WaitAsync(token);
        }

        private static TaskCompletionSource CreateOpened()
        {
            TaskCompletionSource opened = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            opened.SetResult();
            return opened;
        }
    }
}
