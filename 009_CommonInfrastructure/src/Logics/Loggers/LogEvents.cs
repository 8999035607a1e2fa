namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// The names of the timed steps the performance log writes.
    /// </summary>
    public enum LogEvents
    {
        OpenAndEnableEdit
    }
}
