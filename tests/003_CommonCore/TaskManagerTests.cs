/*
 * Exercises a TaskManager that runs delegates on worker threads grouped by PriorityEnum, with
 * SubPriorityEnum ordering the work still waiting within a priority. Block occupies a priority's
 * worker with a gated action, so anything scheduled afterwards has to queue; this makes ordering,
 * re-prioritising, replacement and restart observable. ScheduleAsync returns a task that carries
 * the result, the exception or the cancellation, and Dispose stops the manager after each test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Managers;
using Common.Infrastructure.Enums;
using Xunit;

namespace Tests.CommonCore
{
    public class TaskManagerTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly TaskManager _taskManager = new TaskManager();

        /// <summary>
        /// Stops the workers after each test so their threads do not outlive it.
        /// </summary>
        public void Dispose() => _taskManager.Stop();

        /// <summary>
        /// Blocks the single thread of the priority until the returned gate is opened.
        /// </summary>
        private ManualResetEventSlim Block(PriorityEnum priority)
        {
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            // The gate's Wait times out, so a worker whose gate is never opened is still freed
            // after ten seconds.
            _taskManager.Schedule(() => { started.Set(); gate.Wait(Wait); }, priority);
            // Returns only once the action is running, so the worker is busy before the caller
            // schedules anything else.
            Assert.True(started.Wait(Wait));
            return gate;
        }

        [Fact]
        public async Task ScheduleAsync_RunsTheFunctionOnAWorkerAndGivesItsResult()
        {
            var caller = Environment.CurrentManagedThreadId;

            // A thread id different from the caller's shows the function ran on a worker and not
            // inline.
            var worker = await _taskManager.ScheduleAsync(() => Environment.CurrentManagedThreadId).WaitAsync(Wait);

            Assert.NotEqual(caller, worker);
        }

        [Fact]
        public async Task ScheduleAsync_FailuresAndCancellationsReachTheTask()
        {
            // A thrown exception faults the task with that same exception, while
            // OperationCanceledException marks it cancelled instead.
            var failed = _taskManager.ScheduleAsync(() => throw new InvalidOperationException("broken"));
            var cancelled = _taskManager.ScheduleAsync(() => throw new OperationCanceledException());

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => failed.WaitAsync(Wait));
            Assert.Equal("broken", error.Message);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled.WaitAsync(Wait));
            Assert.True(cancelled.IsCanceled);
        }

        [Fact]
        public async Task WaitingWork_RunsByItsSubPriority_WhichCanBeChangedById()
        {
            var order = new ConcurrentQueue<string>();
            // With the Deferred worker held, all three items queue up and run only in sub-priority
            // order.
            var gate = Block(PriorityEnum.Deferred);
            var tasks = new List<Task>
            {
                _taskManager.ScheduleAsync("low", () => order.Enqueue("low"), PriorityEnum.Deferred, SubPriorityEnum.LowPriority),
                _taskManager.ScheduleAsync("normal", () => order.Enqueue("normal"), PriorityEnum.Deferred, SubPriorityEnum.NormalPriority),
                _taskManager.ScheduleAsync("late", () => order.Enqueue("late"), PriorityEnum.Deferred, SubPriorityEnum.LowPriority),
            };

            // Raising "late" to HighPriority puts it first, ahead of "normal" and "low"; an id
            // that was never scheduled gives false.
            Assert.True(_taskManager.ChangeOperationSubPriority("late", SubPriorityEnum.HighPriority));
            Assert.False(_taskManager.ChangeOperationSubPriority("unknown", SubPriorityEnum.HighPriority));
            gate.Set();
            await Task.WhenAll(tasks).WaitAsync(Wait);

            Assert.Equal(new[] { "late", "normal", "low" }, order);
        }

        [Fact]
        public async Task ImmediateWork_DiscardsImmediateWorkStillWaiting()
        {
            var gates = new List<ManualResetEventSlim>();
            // Occupies ProcessorCount / 2 Immediate workers, at least one; on 8 cores that is 4,
            // so the next two items must both wait.
            for (var i = 0; i < Math.Max(Environment.ProcessorCount / 2, 1); i++)
            {
                gates.Add(Block(PriorityEnum.Immediate));
            }
            var discardedRan = false;
            var discarded = _taskManager.ScheduleAsync(() => discardedRan = true, PriorityEnum.Immediate);
            var latest = _taskManager.ScheduleAsync(() => { }, PriorityEnum.Immediate);

            gates.ForEach(gate => gate.Set());
            await latest.WaitAsync(Wait);
            // Gives the first item time to run, had it not been dropped; its task is left
            // incomplete rather than cancelled.
            await Task.Delay(200);

            Assert.False(discardedRan);
            Assert.False(discarded.IsCompleted);
        }

        [Fact]
        public async Task Restart_DropsWaitingWorkAndRunsNewWork()
        {
            var gate = Block(PriorityEnum.BelowNormal);
            var droppedRan = false;
            _taskManager.Schedule(() => droppedRan = true, PriorityEnum.BelowNormal);

            // Restarts while the BelowNormal worker is still held, so the queued item is dropped
            // before it can run.
            _taskManager.Restart();
            gate.Set();

            Assert.True(_taskManager.IsRunning);
            // New work scheduled after the restart runs and returns its result.
            Assert.Equal(5, await _taskManager.ScheduleAsync(() => 5, PriorityEnum.BelowNormal).WaitAsync(Wait));
            Assert.False(droppedRan);
        }
    }
}
