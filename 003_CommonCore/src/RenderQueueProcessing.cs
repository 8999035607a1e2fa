using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Processing;
using Common.Infrastructure.Common.CrashLogging;
using System.Runtime.ExceptionServices;

namespace Common.Core
{
    /// <summary>
    /// Render queue processing instance.
    /// </summary>
    public class RenderQueueProcessing : QueueProcessing<IProcessingExtended>
    {
        #region Internal events

        /// <summary>
        /// Raised once RunQueue leaves its loop, which happens only after CleanProcessing is set
        /// and the queue has drained.
        /// </summary>
        internal event Action QueueStopped;

        internal event Action<Exception> OperationFailed;

        #endregion

        /// <summary>
        /// Wait slice for RunQueue; on timeout the loop just waits again, so this only bounds how
        /// often the loop wakes.
        /// </summary>
        private readonly TimeSpan _idleTimeout = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Render queue processing instance.
        /// </summary>
        public RenderQueueProcessing(IProcessingExtended processingManager)
            : base(processingManager)
        {
        }

        /// <summary>
        /// Add operation to queue.
        /// </summary>
        public override void Enqueue(Operation<IProcessingExtended> operation)
        {
            // After CleanProcessing is set, new operations are dropped silently so the queue can
            // drain and stop.
            if (CleanProcessing || (operation == null))
            {
                return;
            }

            lock (QueueLock)
            {
                Operations.Add(operation);
            }

            OperationQueued.Set();
        }

        /// <summary>
        /// Поставить операцию в очередь с возможностью получить ее результат.
        /// Результат операции возвращается, после ее фактического выполнения.
        /// Метод не управляет временем жизни операции и не выполняет ее ручную очистку.
        /// Если операция более не нужна, следует явно вызывать ее Dispose.
        /// Ручной вызов Dispose может быть опасен, т.к. задача может извлекаться из очереди 
        /// при каком-то чужом событии, а операция может быть уже не нужна.
        /// </summary>
        /// <typeparam name="T">Тип результата операции.</typeparam>
        /// <param name="operation">Операция для очередии.</param>
        /// <returns>Задача результата операции.</returns>
        public System.Threading.Tasks.Task<T> Enqueue<T>(Operations.ProcessingOperationWaitable<T> operation)
        {
            if (CleanProcessing || (operation == null))
            {
                // A rejected waitable is cancelled so anyone awaiting its Task is not left
                // hanging; a null operation yields a completed task with default(T).
                operation?.Cancel();
                return operation?.Task ?? System.Threading.Tasks.Task.FromResult(default(T));
            }

            lock (QueueLock)
            {
                Operations.Add(operation);
            }

            OperationQueued.Set();
            return operation.Task;
        }

        /// <summary>
        /// Add operations to queue.
        /// </summary>
        public override void Enqueue(IEnumerable<Operation<IProcessingExtended>> operations)
        {
            if (CleanProcessing || (operations == null))
            {
                return;
            }

            lock (QueueLock)
            {
                foreach (var operation in operations)
                {
                    if (operation != null)
                    {
                        Operations.Add(operation);
                    }
                }
            }

            OperationQueued.Set();
        }

        /// <summary>
        /// Run queue processing.
        /// </summary>
        protected override void RunQueue()
        {
            while (true)
            {
                // Reset comes before draining, so an Enqueue that signals during ExecuteOperations
                // sets the event again and is picked up on the next pass.
                if (OperationQueued.Wait(_idleTimeout))
                {
                    OperationQueued.Reset();
                    ExecuteOperations();
                    
                    // Stopping needs both the clean flag and an empty queue; operations added
                    // after the snapshot keep the loop alive.
                    if (CleanProcessing && OperationsCount == 0)
                    {
                        break;
                    }
                }
            }

            QueueStopped?.Invoke();
        }

        /// <summary>
        /// Execute all operations.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void ExecuteOperations()
        {
            try
            {
                var opersToDo = new List<Operation<IProcessingExtended>>();
                // Maps each render setting to the newest kept render operation within this
                // snapshot; only used to collapse duplicates.
                var renderSetting2RenderOperation = new Dictionary<RenderSetting, RenderOperation>();
                lock (QueueLock)
                {
                    foreach (var operationInQueue in Operations)
                    {
                        // Once CleanProcessing is set, duplicates are no longer collapsed and
                        // every queued render runs.
                        if ((operationInQueue is RenderOperation renderOperationOperInQueue) && !CleanProcessing)
                        {
                            var renderOperationSetting = renderOperationOperInQueue.RenderSetting;
                            if (!renderSetting2RenderOperation.ContainsKey(renderOperationSetting))
                            {
                                renderSetting2RenderOperation.Add(renderOperationSetting, renderOperationOperInQueue);
                            }
                            else
                            {
                                var sameRenderOperationInToDo = renderSetting2RenderOperation[renderOperationSetting];
                                // Only an abortable older render is replaced; otherwise both stay
                                // in the to-do list and run in queue order.
                                if (sameRenderOperationInToDo.RenderSetting.GetIsRenderAbortable())
                                {
                                    opersToDo.Remove(sameRenderOperationInToDo);
                                    renderSetting2RenderOperation[renderOperationSetting] = renderOperationOperInQueue;
                                    // The replaced operation is removed from the batch and also
                                    // aborted, e.g. three abortable renders for one setting leave
                                    // only the last to run.
                                    sameRenderOperationInToDo.Abort();
                                }
                            }
                        }

                        opersToDo.Add(operationInQueue);
                    }

                    // The whole queue is taken under the lock, so execution below runs outside it
                    // and Enqueue is never blocked by long operations.
                    Operations.Clear();
                }

                foreach (var oper in opersToDo)
                {
                    // An exception other than a cancellation stops the rest of this batch; those
                    // operations are already cleared from the queue and are not retried.
                    try
                    {
                        oper.Execute(ProcessingManager);
                    }
                    catch (OperationCanceledException)
                    {
                        // Операция отменена - пропускаем ее и продолжаем с остальными
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Операция отменена - и ладно, просто выкинем ее из очереди
            }
            catch (Exception ex)
            {
                OperationFailed?.Invoke(ex);
            }
        }
    }
}
