/*
 * Owns one background thread that executes operations from a single priority level of an
 * OperationsPool. The pool's notification for that level sets an event, and the thread waits on it
 * and then drains the queue, reporting cancellations and failures to each operation. A resident
 * processor loops until stopped. A non-resident one lets its StableTimer cancel the token after an
 * idle timeout, which ends the thread, and the next notification starts a new thread.
 */
using Priority_Queue;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure;
using Common.Infrastructure.Common.CrashLogging;

namespace Common.Core.Tasks
{
    internal sealed class ThreadedOperationsProcessor : IDisposable
    {
        private readonly int _taskPriority;

        private readonly TimeSpan IdleSpinTimeout = TimeSpan.FromMilliseconds(300);
        private readonly OperationsPool _operationsPool;

        public ThreadPriority Priority { get; }
        public bool IsResident { get; }

        private readonly ManualResetEventSlim _isWorkAvailable;
        private CancellationTokenSource _stopThreadTokenSource;

        private bool _isStopped;

        private readonly StableTimer _idleTimer;

        private Thread _thread;
        private volatile bool _disposed;

        public ThreadedOperationsProcessor(ThreadPriority priority, OperationsPool operationsPool, int taskPriority, TimeSpan? idleTimeout = null)
        {
            Priority = priority;
            _taskPriority = taskPriority;
            // A null idleTimeout makes the processor resident, and only non-resident processors
            // create _idleTimer, so every timer use checks IsResident first.
            IsResident = idleTimeout == null;

            if (!IsResident)
            {
                _idleTimer = new StableTimer(idleTimeout.Value);
            }

            _stopThreadTokenSource = new CancellationTokenSource();
            _isWorkAvailable = new ManualResetEventSlim(false); // Состояние initial равно false ~ 0

            _operationsPool = operationsPool;
            _operationsPool.Subscribe(taskPriority, OnWorkAvailable);

            StartThread();
        }

        public void StopExecution()
        {
            _isStopped = true;
            _stopThreadTokenSource?.Cancel();

            if (!IsResident)
            {
                _idleTimer.Stop();
                _idleTimer.Tick = IdleTimerTick;
            }
        }

        public void Dispose()
        {
            _disposed = true;
            StopExecution();

            if (_operationsPool != null)
            {
                _operationsPool.WorkAvailable -= OnWorkAvailable;
            }

            // Wakes the thread from its wait so it sees the cancelled token or _disposed without
            // waiting out the 300 ms spin.
            _isWorkAvailable?.Set();
        }

        private void OnWorkAvailable() 
        {
            if (!_isStopped)
            {
                // A non-resident thread that quit on idle is replaced here. Its token is already
                // cancelled, so without a new source the new thread's loop would end at once.
                if (_thread == null || !_thread.IsAlive)
                {
                    _stopThreadTokenSource = new CancellationTokenSource();
                    StartThread();
                }

                _isWorkAvailable.Set();
            }
        }

        private void StartThread()
        {
            _thread = null;
            _thread = new Thread(RunQueue) { IsBackground = true, Priority = Priority };
            _thread.Start();

            if (!IsResident)
            {
                _idleTimer.Tick = IdleTimerTick;
            }
        }

        private void RunQueue()
        {
            if (_disposed)
            {
                return;
            }

            while (!_stopThreadTokenSource.Token.IsCancellationRequested)
            {
                // Because StableTimer ignores Start while running, the 300 ms waits never reset
                // the countdown; it is re-armed only after an operation stopped it. With a 5 s
                // timeout and no work, the tick lands during about the 17th wait.
                StartTimer();
                if (_isWorkAvailable.Wait(IdleSpinTimeout))
                {
                    // Resetting before draining means a notification that arrives mid-drain leaves
                    // the event set, so the next Wait returns at once.
                    _isWorkAvailable.Reset();

                    // With the default false flag, TryDequeue reads only this processor's priority
                    // queue.
                    while (_operationsPool.TryDequeue(out var operation, _taskPriority))
                    {
                        if (_disposed)
                        {
                            return;
                        }

                        StopTimer();
                        try
                        {
                            operation.Execute();
                        }
                        catch (OperationCanceledException)
                        {
                            operation.RaiseOperationCanceled();
                        }
                        catch (Exception ex)
                        {
                            // Failures do not end the loop: the error is logged, handed to the
                            // operation's OperationFailed subscribers, and draining continues.
                            SentryLogger.CaptureException(ex, CrashType.TasksManager);
                            operation.RaiseOperationFailed(ex);
                        }
                    }
                }
            }
        }

        private void StopTimer()
        {
            if (!IsResident)
            {
                _idleTimer.Stop();
            }
        }

        private void StartTimer()
        {
            if (!IsResident)
            {
                _idleTimer.Start();
            }
        }

        private void IdleTimerTick()
        {
            _idleTimer.Stop();
            _stopThreadTokenSource?.Cancel();
        }
    }
}
