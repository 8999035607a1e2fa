using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Web;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Web.Scheduling
{
    /// <summary>
    /// Runs a request at once, then again after the interval that each run gives, as many times as
    /// the repeat count says (-1: until restarted or the program ends).
    /// </summary>
    public class RequestScheduler
    {
        private readonly ISchedulingRequest _request;
        private readonly int _repeatCount;
        private CancellationTokenSource _cancellation;

        public RequestScheduler(ISchedulingRequest request, int repeatCount)
        {
            _request = request;
            _repeatCount = repeatCount;
        }

        /// <summary>
        /// Stops the runs under way and starts them again from the first.
        /// </summary>
        public void Restart()
        {
            _cancellation?.Cancel();
            _cancellation = new CancellationTokenSource();
            RunAsync(_cancellation.Token).ContinueWith(t => Log.Warning(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task RunAsync(CancellationToken token)
        {
            for (var run = 0; _repeatCount < 0 || run < _repeatCount; run++)
            {
                var interval = await _request.GetNextIntervalAsync();
                if (token.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(Math.Max(0, interval.Value)), token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }
    }
}
