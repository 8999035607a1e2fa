/*
 * Holds the busy filter types in one set. Because a set keeps each type once, two busy marks for
 * one type are cleared by a single done mark, and removing a type that is not there does nothing.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Managers;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Keeps the tools whose long processing is running.
    /// </summary>
    public class LongProcessingManager : ILongProcessingManager
    {
        private readonly HashSet<FilterType> _processing = new HashSet<FilterType>();

        public void SetProcessStatus(bool isInProgress, FilterType filterType)
        {
            // Locking on the set itself serialises callers on different threads.
            lock (_processing)
            {
                if (isInProgress)
                    _processing.Add(filterType);
                else
                    _processing.Remove(filterType);
            }
        }
    }
}
