/*
 * Times a named operation with a stopwatch and logs the total milliseconds at trace level when
 * finished. Time accumulates across Start and Stop pairs until Reset clears it.
 */
using System.Diagnostics;
using NLog;

namespace Luminar.DAM.Infrastructure.Common
{
    public class TimeTracer
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _traceName;
        private readonly Stopwatch _stopWatch;
        private readonly object _sync = new object();

        private double _totalMilliseconds;
        private bool _isFinished;

        public TimeTracer(string traceName)
        {
            _traceName = traceName;
            _stopWatch = new Stopwatch();
        }

        public void Start()
        {
            _stopWatch.Start();
        }

        public void Stop()
        {
            _stopWatch.Stop();
        }

        public void Reset()
        {
            _stopWatch.Reset();
        }

        public void FinishTrace()
        {
            lock (_sync)
            {
                // Only the first FinishTrace call, even among concurrent ones, stops the watch and
                // logs; later calls, including ones after Reset, do nothing.
                if (!_isFinished)
                {
                    _isFinished = true;
                    Stop();
                    // Read after Stop, so the logged total no longer changes.
                    _totalMilliseconds = _stopWatch.Elapsed.TotalMilliseconds;
                    WriteToLog();
                }
            }
        }

        private void WriteToLog()
        {
            _logger.Trace($"\"{_traceName}\" finished. Total ms = {_totalMilliseconds}");
        }

    }
}
