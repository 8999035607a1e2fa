using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Counts the long jobs that have started and not ended: the status shows while one runs, with
    /// the text of the last job reported and the filter it runs for.
    /// </summary>
    public class ProcessingStatusReporter : IProcessingStatusReporter
    {
        private readonly object _sync = new object();
        private int _runningCount;

        public event Action<bool, string, FilterType> StatusChanged;

        public int NextStatusDelayMS => 300;

        public void Reset()
        {
            lock (_sync)
            {
                _runningCount = 0;
            }

            StatusChanged?.Invoke(false, null, default);
        }

        public void NotifyStatusChanged(ProcessingType type, ProcessingStatusEnum status, string filterName = null)
        {
            bool isRunning;
            lock (_sync)
            {
                _runningCount = status == ProcessingStatusEnum.Start ? _runningCount + 1 : Math.Max(0, _runningCount - 1);
                isRunning = _runningCount > 0;
            }

            var message = (type == ProcessingType.Export ? "Exporting..." : "Processing...").Translate();
            StatusChanged?.Invoke(isRunning, message, filterName.ToFilterType());
        }
    }
}
