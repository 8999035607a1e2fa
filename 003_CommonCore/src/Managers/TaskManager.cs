/*
 * Runs delegates on dedicated worker threads grouped by priority. Each PriorityEnum level has its
 * own queue in one shared OperationsPool and its own ThreadedOperationsProcessor workers at a
 * matching thread priority. The Schedule methods wrap a delegate in an operation, optionally tie
 * it to a Task through a TaskCompletionSource, and enqueue it with a sub-priority. Registered
 * PriorityQueuedTaskProviders start and stop together with the workers. Init, Stop and Restart all
 * run under one lock and switch IsRunning, and Restart replaces the pool and workers with new
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Tasks;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Enums;

namespace Common.Core.Managers
{
    public sealed class TaskManager : ITaskManager, IRestartable
    {
        #region private fields

        /// <summary>
        /// Makes every Immediate enqueue first drop whatever is still waiting in the Immediate
        /// queue, so only the newest Immediate request stays pending.
        /// </summary>
        private const bool DoClearHighPriorityQueue = true;

        /// <summary>
        /// Guards starting, stopping and provider registration. Monitor locks are reentrant, so
        /// Restart can call Stop and Init while it already holds this lock.
        /// </summary>
        private readonly object _sync = new object();
        
        private List<TasksManagerSettings> _settings;
        private OperationsPool _operationsPool;        
        private List<ThreadedOperationsProcessor> _threads;

        /// <summary>
        /// The queues that run on their own workers, with the count of workers each gets.
        /// </summary>
        private readonly List<(PriorityQueuedTaskProvider Provider, int ThreadsCount)> _taskProviders = new List<(PriorityQueuedTaskProvider, int)>();

        #endregion

        #region public properties

        public bool IsRunning { get; private set; }

        #endregion

        #region constructors

        public TaskManager()
        {
            Init();
        }
        #endregion
        #region public methods

        public void Schedule(Action action, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            // No task is returned, so this overload does not report completion or failure to the
            // caller.
            var operation = new OperationItem<bool>(action, (int)priority);
            EnqueueOperation(priority, subPriority, operation);
        }

        public void Schedule(string id, Action action, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            var operation = new OperationItem<bool>(action, id, (int)priority);
            EnqueueOperation(priority, subPriority, operation);
        }

        public Task<T> ScheduleAsync<T>(Func<T> func, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            var operation = new OperationItem<T>(func, (int)priority);
            // The task is wired up before the operation is enqueued, so its handlers exist before
            // any worker can finish the operation.
            var task = CreateTaskForOperation(operation);
            EnqueueOperation(priority, subPriority, operation);
            return task;
        }
        
        public Task ScheduleAsync(Action action, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            // Actions use OperationItem<bool>; the returned Task hides that bool result.
            var operation = new OperationItem<bool>(action,  (int)priority);
            var task = CreateTaskForOperation(operation);
            EnqueueOperation(priority, subPriority, operation);
            return task;
        }

        public Task<T> ScheduleAsync<T>(string id, Func<T> func, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            var operation = new OperationItem<T>(func, id, (int)priority);
            var task = CreateTaskForOperation(operation);
            EnqueueOperation(priority, subPriority, operation);
            return task;
        }

        public Task ScheduleAsync(string id, Action action, PriorityEnum priority = PriorityEnum.Normal,
            SubPriorityEnum subPriority = SubPriorityEnum.Low)
        {
            var operation = new OperationItem<bool>(action, id, (int)priority);
            var task = CreateTaskForOperation(operation);
            EnqueueOperation(priority, subPriority, operation);
            return task;
        }

        private Task<T> CreateTaskForOperation<T>(OperationItem<T> operation)
        {
            var tcs = new TaskCompletionSource<T>();
            // Each event settles the task in its own way: with the result, as cancelled, or with
            // the exception.
            operation.OperationCompleted += res => tcs.TrySetResult(res);
            operation.OperationCanceled += () => tcs.SetCanceled();
            operation.OperationFailed += e => tcs.SetException(e);

            return tcs.Task;
        }

        public bool ChangeOperationSubPriority(string operationKey, SubPriorityEnum newSubPriority)
        {
            // The sub-priority enum is passed to the pool as its numeric value cast to float.
            return _operationsPool.ChangeSubPriority(operationKey, (float) newSubPriority);
        }
        #endregion

        /// <summary>
        /// Gives the queue threadsCount workers of its own; they stop with this manager and start
        /// again when it restarts.
        /// </summary>
        public void RegisterTaskProvider(PriorityQueuedTaskProvider provider, int threadsCount)
        {
            lock (_sync)
            {
                _taskProviders.Add((provider, threadsCount));
                // Starts the provider now only while workers are running; otherwise the next Init
                // starts it with the stored count.
                if (IsRunning)
                {
                    provider.Start(threadsCount);
                }
            }
        }

        #region private methods
        
        private void Init()
        {
            lock (_sync)
            {
                // E.g. 8 logical processors give 4; 1 processor gives 0, which is raised to 1.
                var threadsCount = Math.Max(Environment.ProcessorCount / 2, 1);
                // UrgentQueue gets a single highest-priority worker, while Immediate and Normal
                // may grow to threadsCount workers.
                _settings = new List<TasksManagerSettings>
                {
                    new TasksManagerSettings
                    {
                        TaskPriority = PriorityEnum.UrgentQueue,
                        ThreadPriority = ThreadPriority.Highest,
                        MaxThreadsCount = 1,
                        ResidentThreadsCount = 1,
                        ThreadIdleTimeout = TimeSpan.FromMinutes(1)
                    },
                    new TasksManagerSettings
                    {
                        TaskPriority = PriorityEnum.Immediate,
                        ThreadPriority = ThreadPriority.AboveNormal,
                        MaxThreadsCount = threadsCount,
                        ResidentThreadsCount = 1,
                        ThreadIdleTimeout = TimeSpan.FromMinutes(1)
                    },
                    new TasksManagerSettings
                    {
                        TaskPriority = PriorityEnum.Normal,
                        ThreadPriority = ThreadPriority.Normal,
                        MaxThreadsCount = threadsCount,
                        ResidentThreadsCount = threadsCount,
                        ThreadIdleTimeout = TimeSpan.FromSeconds(30)
                    },
                    new TasksManagerSettings
                    {
                        TaskPriority = PriorityEnum.BelowNormal,
                        ThreadPriority = ThreadPriority.BelowNormal,
                        MaxThreadsCount = 1,
                        ResidentThreadsCount = 1,
                        ThreadIdleTimeout = TimeSpan.FromSeconds(15)
                    },
                    new TasksManagerSettings
                    {
                        TaskPriority = PriorityEnum.Deferred,
                        ThreadPriority = ThreadPriority.Lowest,
                        MaxThreadsCount = 1,
                        ResidentThreadsCount = 1,
                        ThreadIdleTimeout = TimeSpan.FromSeconds(60)
                    }
                };
                _threads = new List<ThreadedOperationsProcessor>();

                InitThreads();
                // Providers registered before a restart are started again here with their saved
                // thread counts.
                _taskProviders.ForEach(x => x.Provider.Start(x.ThreadsCount));

                IsRunning = true;
            }
        }

        private void EnqueueOperation(PriorityEnum priority, SubPriorityEnum subPriority, IOperationItem operation)
        {
            // The queue is cleared before the new operation is added, so the new operation itself
            // is kept.
            if (priority == PriorityEnum.Immediate && DoClearHighPriorityQueue)
            {
                _operationsPool.ClearQueue((int) priority);
            }

            // The priority travels inside the operation itself; only the sub-priority is passed to
            // Enqueue.
            _operationsPool.Enqueue(operation, (int) subPriority);
        }
        
        private void InitThreads()
        {
            // Builds one queue for each PriorityEnum value.
            _operationsPool = new OperationsPool(Enum.GetValues(typeof(PriorityEnum)).Cast<int>());

            foreach (var settings in _settings)
            {
                // resident threads
                var residentCount = Math.Min(Math.Max(settings.ResidentThreadsCount, 1), 1);
                // idle threads
                var idleCount = Math.Max(settings.MaxThreadsCount - residentCount, 0);

                // Resident workers get null as their timeout, and the extra workers get
                // ThreadIdleTimeout. On 8 processors the five settings give 1+4+4+1+1 = 11
                // workers.
                for (int i = 0; i < residentCount; i++)
                {
                    var thread = new ThreadedOperationsProcessor(
                        settings.ThreadPriority,
                        this._operationsPool,
                        (int) settings.TaskPriority,
                        null);
                    _threads.Add(thread);
                }

                for (int i = 0; i < idleCount; i++)
                {
                    var thread = new ThreadedOperationsProcessor(
                        settings.ThreadPriority,
                        this._operationsPool,
                        (int)settings.TaskPriority,
                        settings.ThreadIdleTimeout);
                    _threads.Add(thread);
                }
            }
        }
        
        public void ClearQueue(PriorityEnum priority)
        {
            // Unlike Stop and Restart, this takes no lock.
            _operationsPool.ClearQueue((int) priority);
        }

        public void Stop()
        {
            lock (_sync)
            {
                // Does nothing when already stopped, so calling Stop twice is the same as calling
                // it once.
                if (IsRunning)
                {
                    for (var ind = 0; ind < _threads.Count; ind++)
                    {
                        _threads[ind].Dispose();
                    }

                    // Pending operations are dropped with the pool after the workers are disposed,
                    // and the providers stop but stay registered.
                    _operationsPool.ClearPool();
                    _taskProviders.ForEach(x => x.Provider.Stop());

                    IsRunning = false;
                }
            }
        }
        
        #endregion
        
        #region Implementation of IRestartable

        public void Restart()
        {
            lock (_sync)
            {
                Stop();
                // Init builds a new pool and new workers and keeps the provider list.
                Init();
            }
        }

        #endregion
    }
}
