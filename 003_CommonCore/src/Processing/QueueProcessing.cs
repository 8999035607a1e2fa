using System;
using System.Collections.Generic;
using System.Threading;

namespace Common.Core.Processing
{
    /// <summary>
    /// A queue of operations run one after another on a thread of its own against a processing. Stopping lets the queue run what it holds, then end.
    /// </summary>
    public abstract class QueueProcessing<T> : IDisposable
    {
        private readonly Thread _thread;

        protected QueueProcessing(T processingManager)
        {
            ProcessingManager = processingManager;
            _thread = new Thread(RunQueue) { IsBackground = true, Name = GetType().Name };
            _thread.Start();
        }

        protected T ProcessingManager { get; }

        protected List<Operation<T>> Operations { get; } = new List<Operation<T>>();

        protected object QueueLock { get; } = new object();

        /// <summary>
        /// Set when operations were queued or the queue is to stop.
        /// </summary>
        protected ManualResetEventSlim OperationQueued { get; } = new ManualResetEventSlim(false);

        /// <summary>
        /// Once set, no operation is taken and the queue ends when it is empty.
        /// </summary>
        protected bool CleanProcessing { get; private set; }

        protected int OperationsCount
        {
            get
            {
                lock (QueueLock)
                {
                    return Operations.Count;
                }
            }
        }

        public abstract void Enqueue(Operation<T> operation);

        public abstract void Enqueue(IEnumerable<Operation<T>> operations);

        protected abstract void RunQueue();

        protected abstract void ExecuteOperations();

        public void StopProcessing()
        {
            CleanProcessing = true;
            OperationQueued.Set();
        }

        public void Dispose()
        {
            StopProcessing();
        }
    }
}
