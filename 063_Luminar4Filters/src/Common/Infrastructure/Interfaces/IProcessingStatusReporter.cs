using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Tells the processing-status views when a filter's long job starts and ends.
    /// </summary>
    public interface IProcessingStatusReporter
    {
        /// <summary>
        /// Raised with whether a job is running, the status text and the filter it runs for.
        /// </summary>
        event Action<bool, string, FilterType> StatusChanged;

        /// <summary>
        /// How long a view waits after a job ends before it shows the job as finished.
        /// </summary>
        int NextStatusDelayMS { get; }

        void Reset();

        void NotifyStatusChanged(ProcessingType type, ProcessingStatusEnum status, string filterName = null);
    }
}
