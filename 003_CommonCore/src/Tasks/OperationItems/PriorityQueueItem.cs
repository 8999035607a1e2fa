namespace Common.Core.Tasks.OperationItems
{
    /// <summary>
    /// A queued piece of work and its priority; marked used once a worker has taken it.
    /// </summary>
    public class PriorityQueueItem<T>
    {
        public PriorityQueueItem(T data, int priority)
        {
            Data = data;
            Priority = priority;
        }

        public T Data { get; }

        public int Priority { get; }

        public bool IsDataUsed { get; set; }
    }
}
