using System;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Warnings of the common tools, written to the program's log.
    /// </summary>
    public static class CommonLog
    {
        public static void Warning(string message, Exception exception) => Log.Warning(message, exception);

        public static void Warning(string message, string details) => Log.Warning($"{message}: {details}");
    }
}
