using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Core.Tasks
{
    /// <summary>
    /// A queue of tasks by sub-priority, run by worker threads that the task manager gives it. A
    /// queued task keeps its place in the queue (its node), so it can be moved to another priority
    /// or cancelled until a worker takes it.
    /// </summary>
    public class PriorityQueuedTaskProvider
    {
        private static readonly List<int> PriorityValues = Enum.GetValues(typeof(SubPriorityEnum)).Cast<int>().Distinct().OrderBy(x => x).ToList();

        private readonly LinkedList<PriorityQueueItem<Action>>[] _queues;
        private readonly object _sync = new object();
        private readonly List<Thread> _workers = new List<Thread>();
        private bool _isRunning;

        public PriorityQueuedTaskProvider(int priorityCount)
        {
            _queues = Enumerable.Range(0, Math.Max(priorityCount, 1)).Select(_ => new LinkedList<PriorityQueueItem<Action>>()).ToArray();
        }

        public LinkedListNode<PriorityQueueItem<Action>> AddTask(Action action, SubPriorityEnum priority)
        {
            lock (_sync)
            {
                LinkedListNode<PriorityQueueItem<Action>> node = _queues[GetIndex(priority)].AddLast(new PriorityQueueItem<Action>(action, (int)priority));
                Monitor.PulseAll(_sync);
                return node;
            }
        }

        /// <summary>
        /// Moves a task that is still waiting to the priority given; false when a worker took it or
        /// it was cancelled.
        /// </summary>
        public bool SetTaskPriority(LinkedListNode<PriorityQueueItem<Action>> node, SubPriorityEnum priority)
        {
            lock (_sync)
            {
                if (node?.List == null || node.Value.IsDataUsed)
                {
                    return false;
                }
                node.List.Remove(node);
                _queues[GetIndex(priority)].AddLast(node);
                return true;
            }
        }

        /// <summary>
        /// Drops every task still waiting; the ones a worker took run on.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                foreach (var queue in _queues)
                {
                    queue.Clear();
                }
            }
        }

        public void CancelTask(LinkedListNode<PriorityQueueItem<Action>> node)
        {
            lock (_sync)
            {
                if (node?.List != null && !node.Value.IsDataUsed)
                {
                    node.List.Remove(node);
                }
            }
        }

        /// <summary>
        /// Starts the workers that take the tasks, the most urgent first.
        /// </summary>
        internal void Start(int threadsCount)
        {
            lock (_sync)
            {
                _isRunning = true;
                for (int i = 0; i < Math.Max(threadsCount, 1); i++)
                {
                    Thread worker = new Thread(Work) { IsBackground = true, Name = nameof(PriorityQueuedTaskProvider) };
                    _workers.Add(worker);
                    worker.Start();
                }
            }
        }

        /// <summary>
        /// Drops what waits and lets the workers end once their current task is done.
        /// </summary>
        internal void Stop()
        {
            lock (_sync)
            {
                _isRunning = false;
                foreach (LinkedList<PriorityQueueItem<Action>> queue in _queues)
                {
                    queue.Clear();
                }
                _workers.Clear();
                Monitor.PulseAll(_sync);
            }
        }

        private void Work()
        {
            while (TryTake(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        private bool TryTake(out Action action)
        {
            lock (_sync)
            {
                while (_isRunning && _workers.Contains(Thread.CurrentThread))
                {
                    LinkedList<PriorityQueueItem<Action>> queue = _queues.FirstOrDefault(x => x.Count > 0);
                    if (queue != null)
                    {
                        PriorityQueueItem<Action> item = queue.First.Value;
                        queue.RemoveFirst();
                        item.IsDataUsed = true;
                        action = item.Data;
                        return true;
                    }
                    Monitor.Wait(_sync);
                }
                action = null;
                return false;
            }
        }

        private int GetIndex(SubPriorityEnum priority)
        {
            int index = PriorityValues.IndexOf((int)priority);
            return Math.Min(Math.Max(index, 0), _queues.Length - 1);
        }
    }
}
