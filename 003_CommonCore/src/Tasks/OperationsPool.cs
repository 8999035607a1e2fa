using Priority_Queue;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Common.CrashLogging;

namespace Common.Core.Tasks
{
    /// <summary>
    /// Пул очередей операций с разными приоритетами
    /// </summary>
    /// <remarks>
    /// Класс является потокобезопасным.
    /// </remarks>
    internal class OperationsPool
    {
        /// <summary>
        /// Список приоритетов, используемых в пуле
        /// </summary>
        private readonly List<int> _priorities;

        /// <summary>
        /// Число приоритетов, используемых в пуле
        /// </summary>
        private readonly int _prioritiesCount;

        /// <summary>
        /// Очереди с разным приоритетом выполнения, используемые в пуле
        /// </summary>
        private readonly ConcurrentDictionary<int, SimplePriorityQueue<IOperationItem>> _queues;

        /// <summary>
        /// Lets queued operations be found by Id for sub-priority changes; only operations with a
        /// non-empty Id are kept.
        /// </summary>
        private readonly ConcurrentDictionary<string, IOperationItem> _operationCache;

        /// <summary>
        /// Per-priority subscribers, notified only when an operation of exactly that priority is
        /// enqueued.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentBag<Action>> _workAvailableActions;

        /// <summary>
        /// Событие, возникающее при добавлении в очередь операции и позволяющее узнать о наличии операции на выполнение
        /// </summary>
        public event Action WorkAvailable;

        /// <summary>
        /// Создает экземпляр пула с приоритетами
        /// </summary>
        /// <param name="priorities">Приоритеты, количество и значение которых устанавливаются при создании пула и остаются неизменными</param>
        public OperationsPool(IEnumerable<int> priorities)
        {
            var priorityList = priorities.ToList();
            // Ascending order matters: TryDequeue scans upward from the index of the requested
            // priority.
            priorityList.Sort();
            _priorities = priorityList;
            _prioritiesCount = _priorities.Count();
            _queues = new ConcurrentDictionary<int, SimplePriorityQueue<IOperationItem>>();
            _operationCache = new ConcurrentDictionary<string, IOperationItem>();
            _workAvailableActions = new ConcurrentDictionary<int, ConcurrentBag<Action>>();
            InitQueues();
        }

        /// <summary>
        /// Подписывает внешний объект на событие о наличиики готовой к выполнению операции для заданного уровня приоритета.
        /// </summary>
        /// <param name="priority">Приоритет очереди, о ходе пополнения которой запрашивается информация.</param>
        /// <param name="workAvailable">Биндинг-объект, получающий событие о пополнении очереди с заданным приоритетом новой операцией.</param>
        public void Subscribe(int priority, Action workAvailable)
        {
            if (workAvailable != null)
            {
                // Throws if the priority was not passed to the constructor, since bags exist only
                // for those priorities.
                _workAvailableActions[priority].Add(workAvailable);
            }
        }

        /// <summary>
        /// Добавление операции для ее последующего выполнения
        /// </summary>
        /// <param name="operation">Операция для выполнения</param>
        /// <param name="subPriority">Приоритет операции внутри очереди с ее приоритетом</param>
        public void Enqueue(IOperationItem operation, float subPriority)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            // An unknown priority throws here before anything is cached or signalled.
            _queues[operation.Priority].Enqueue(operation, subPriority);
            
            if (!string.IsNullOrEmpty(operation.Id))
            {
                // TryAdd keeps the first operation for a duplicate Id, so a later one with the
                // same Id is not reachable by Id.
                _operationCache.TryAdd(operation.Id, operation);
            }

            RaiseWorkAvailable(operation.Priority);
        }

        /// <summary>
        /// Очищает очередь с заданным приоритетом.
        /// </summary>
        public void ClearQueue(int priority)
        {
            // Clearing a queue leaves its Id entries in the cache; ChangeSubPriority then finds
            // them but the queue update returns false.
            _queues[priority].Clear();
        }

        /// <summary>
        /// Очищает очередь пулла.
        /// </summary>
        public void ClearPool()
        {
            for (var i = 0; i < _prioritiesCount; i++)
            {
                _queues[_priorities[i]].Clear();
            }
        }

        /// <summary>
        /// Попытка получения одной операции из пула
        /// </summary>
        /// <param name="operation">Извлеченная из очереди операция</param>
        /// <param name="priority">Уровень приоритета, наивысший для выбираемых операций. 
        /// Если используется значение -1, выборка операций будет производиться из всех очередей, вне зависимости от значений приоритетов очередей</param>
        /// <param name="useFreeThreadsWithHigherPriorities">Признак необходимости использования свободных потоков для обработки задач более высокого приоритета.
        /// Если было задано значение true, задачи могут браться из любых очередей с приоритетами, равными или превышающими текущий.
        /// Если же был установлен признак false использования свободных потоков, то для каждого потока задачи берутся только из его очереди.</param>
        /// <returns>true, если была получена очередная операция, иначе - false</returns>
        public bool TryDequeue(out IOperationItem operation, int priority = -1, bool useFreeThreadsWithHigherPriorities = false)
        {
            // If priority is not in the list, IndexOf gives -1 and the scan would start at an
            // invalid index.
            var bottomLimit = priority < 0 ? 0 : _priorities.IndexOf(priority);

            if (useFreeThreadsWithHigherPriorities || priority == -1)
            {
                // The loop scans every queue from the requested priority up to the highest one.
                for (var i = bottomLimit; i < _prioritiesCount; i++)
                {
                    if (!_queues[_priorities[i]].TryDequeue(out operation))
                        continue;

                    if (!string.IsNullOrEmpty(operation.Id))
                    {
                        // Removal is by Id alone, so it also drops a cached entry that belongs to
                        // another operation sharing this Id.
                        _operationCache.TryRemove(operation.Id, out _);
                    }

                    return true;
                }
            }
            else
            {
                // The default priority of -1 is handled above by scanning all queues.
                if (_queues[priority].TryDequeue(out operation))
                {
                    if (!string.IsNullOrEmpty(operation.Id))
                    {
                        _operationCache.TryRemove(operation.Id, out _);
                    }

                    return true;
                }
            }

            operation = null;
            return false;
        }

        /// <summary>
        /// Изменяет подприоритет задачи
        /// </summary>
        /// <param name="operationID">Идентификатор задачи</param>
        /// <param name="newSubPriority">Новый подприоритет</param>
        /// <returns>true, если задача была найдена и подприоритет был изменен, иначе - false</returns>
        public bool ChangeSubPriority(string operationID, float newSubPriority)
        {
            if (string.IsNullOrEmpty(operationID))
            {
                throw new ArgumentException("Operation key should be present in order to change priority", nameof(operationID));
            }

            // False when the Id is unknown or the operation is no longer in its queue.
            return _operationCache.TryGetValue(operationID, out var operation) && operation != null && _queues[operation.Priority].TryUpdatePriority(operation, newSubPriority);
        }

        /// <summary>
        /// Изменяет подприоритет задачи
        /// </summary>
        /// <param name="operation">Задача, для которой нужно изменить подприоритет</param>
        /// <param name="newSubPriority">Новый подприоритет</param>
        /// <returns>true, если задача была найдена и подприоритет был изменен, иначе - false</returns>
        public bool ChangeSubPriority(IOperationItem operation, float newSubPriority)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            return _queues[operation.Priority].TryUpdatePriority(operation, newSubPriority);
        }

        /// <summary>
        /// Инициализация очередей пула и параметров их синхронного доступа
        /// </summary>
        private void InitQueues()
        {
            for (var i = 0; i < _prioritiesCount; i++)
            {
                // Queues and subscriber bags are created only here, for the fixed priority set;
                // other priorities are never added.
                _queues[_priorities[i]] = new SimplePriorityQueue<IOperationItem>();
                _workAvailableActions[_priorities[i]] = new ConcurrentBag<Action>();
            }
        }

        /// <summary>
        /// Вызывает событие наличия непустой очереди операций
        /// </summary>
        private void RaiseWorkAvailable(int priority)
        {
            foreach (var action in _workAvailableActions[priority])
            {
                // Subscribers run asynchronously on the thread pool, so Enqueue does not wait for
                // them (delegate BeginInvoke is not supported on this runtime).
                System.Threading.ThreadPool.QueueUserWorkItem(_ => action());
            }

            // The general event fires for every priority, after the per-priority subscribers were
            // started.
            WorkAvailable?.Invoke();
        }
    }
}
