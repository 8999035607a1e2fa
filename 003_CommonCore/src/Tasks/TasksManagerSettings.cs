using Priority_Queue;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Enums;

namespace Common.Core.Tasks
{
    /// <summary>
    /// Настройки диспетчера задач
    /// </summary>
    internal class TasksManagerSettings
    {
        /// <summary>
        /// Максимальное число потоков, выполняющих задачи
        /// </summary>
        public int MaxThreadsCount { get; set; }

        /// <summary>
        /// Число резидентных потоков
        /// </summary>
        public int ResidentThreadsCount { get; set; }

        /// <summary>
        /// Тайм-аут ожидания задачи для потоков, кроме резидентных
        /// </summary>
        public TimeSpan ThreadIdleTimeout { get; set; }

        /// <summary>
        /// Приоритет выполняющихся потоков
        /// </summary>
        public ThreadPriority ThreadPriority { get; set; }

        /// <summary>
        /// Приоритет обрабатываемых задач
        /// </summary>
        public PriorityEnum TaskPriority { get; set; }
    }
}
