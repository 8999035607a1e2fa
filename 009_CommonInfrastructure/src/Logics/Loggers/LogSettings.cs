namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// How much the log holds: the phase durations are measured and written only while the program
    /// profiles its performance.
    /// </summary>
    public static class LogSettings
    {
        public static bool IsProfilePerformance { get; set; }
    }
}
