using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Writes to the log how long a phase of work took.
    /// </summary>
    public static class PerformanceLogger
    {
        public static async Task LogExecutionTimeAsync(Func<Task> action, string phase)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            await action();
            Log.Info($"{phase} took {stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
