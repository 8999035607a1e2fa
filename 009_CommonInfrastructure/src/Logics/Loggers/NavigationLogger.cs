using System.Diagnostics;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Writes the time each navigation took to the performance log.
    /// </summary>
    internal class NavigationLogger : INavigationLogger
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public void End(NavigationToViewRightPanelEnum panel)
        {
            PerformanceLogger.Write($"Navigation to {panel}: {_stopwatch.ElapsedMilliseconds} ms");
            _stopwatch.Restart();
        }
    }
}
