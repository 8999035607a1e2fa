using Common.Infrastructure.Interfaces.Loggers;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Makes the loggers that time operations and navigations.
    /// </summary>
    public static class LoggersFactory
    {
        public static IPerformanceLogger CreatePerformanceLogger()
        {
            return new PerformanceLogger();
        }

        public static INavigationLogger CreateNavigationLogger()
        {
            return new NavigationLogger();
        }
    }
}
