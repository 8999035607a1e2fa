using System;

namespace Common.Core.Tasks.OperationItems
{
    /// <summary>
    /// A unit of work in the task manager's pool: its queue is chosen by Priority, and a non-empty
    /// Id lets its sub-priority be changed while it waits.
    /// </summary>
    internal interface IOperationItem
    {
        string Id { get; }

        int Priority { get; }

        void Execute();

        void RaiseOperationCanceled();

        void RaiseOperationFailed(Exception exception);
    }
}
