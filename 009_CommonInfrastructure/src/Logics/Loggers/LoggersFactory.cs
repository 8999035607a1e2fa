using Common.Infrastructure.Interfaces.Loggers;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Makes the program's loggers.
    /// </summary>
    public static class LoggersFactory
    {
        public static IPerformanceLogger CreatePerformanceLogger()
        {
            return new PerformanceLogger();
        }
    }
}
