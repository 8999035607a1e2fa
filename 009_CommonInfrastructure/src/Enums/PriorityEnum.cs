namespace Common.Infrastructure.Enums
{
    public enum PriorityEnum
    {
        /// <summary>
        /// Lower numbers mean higher priority; the gaps leave room for levels in between.
        /// </summary>
        HighestPriority = 100,
        HighPriority = 200,
        NormalPriority = 300,
        LowPriority = 500,
        LowestPriority = 900,

        /// <summary>
        /// The same levels under the names the editor core's task manager uses; Main is its
        /// default level.
        /// </summary>
        UrgentQueue = HighestPriority,
        Immediate = HighPriority,
        High = HighPriority,
        Normal = NormalPriority,
        Main = NormalPriority,
        BelowNormal = LowPriority,
        Low = LowPriority,
        Deferred = LowestPriority
    }
}
