/*
 * Runs Tick once on a thread-pool thread after a timeout counted from Start, and Stop cancels a
 * pending tick.
 */
using Priority_Queue;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Common.CrashLogging;

namespace Common.Core.Tasks
{
    internal class StableTimer
    {
        private volatile bool _isRunning;
        private readonly long _timeoutMilliseconds;
        private readonly Timer _idleTimer;

        public Action Tick { get; set; }

        public StableTimer(TimeSpan timeout)
        {
            _isRunning = false;
            _timeoutMilliseconds = (long)timeout.TotalMilliseconds;
            _idleTimer = new Timer(IdleTimerTick);
        }

        public void Stop()
        {
            if (_isRunning)
            {
                _idleTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _isRunning = false;
            }
        }

        public void Start()
        {
            // Start does nothing while running, so it never restarts the countdown. Because the
            // timer is one-shot and a tick leaves _isRunning true, Stop must be called before
            // Start can arm it again.
            if (!_isRunning)
            {
                _idleTimer.Change(_timeoutMilliseconds, Timeout.Infinite);
                _isRunning = true;
            }
        }

        private void IdleTimerTick(object _)
        {
            Tick?.Invoke();
        }
    }
}
