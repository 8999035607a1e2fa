/*
 * Forwards each level to a named NLog logger. Everything goes to the logger called Application
 * except CloudInfo, which uses Cloud, so NLog configuration can route the two apart. The exception
 * overloads pass the exception first, as NLog's methods expect, and the message after it.
 */
using System;
using NLog;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// The program's log, written through NLog.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Fetched once when the class initialises and reused for every call.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("Application");
        private static readonly Logger CloudLogger = LogManager.GetLogger("Cloud");

        public static void Info(string message) => Logger.Info(message);

        /// <summary>
        /// The message is made only when informational messages are written.
        /// </summary>
        public static void Info(Func<string> message)
        {
            if (Logger.IsInfoEnabled)
            {
                // The delegate runs only when Info is enabled, so costly message building is
                // skipped otherwise.
                Logger.Info(message());
            }
        }

        public static void CloudInfo(string message) => CloudLogger.Info(message);

        public static void Warning(string message) => Logger.Warn(message);

        public static void Warning(Exception exception) => Logger.Warn(exception);

        public static void Warning(string message, Exception exception) => Logger.Warn(exception, message);

        public static void Error(string message) => Logger.Error(message);

        public static void Error(Exception exception) => Logger.Error(exception);

        public static void Error(string message, Exception exception) => Logger.Error(exception, message);

        public static void Fatal(Exception exception) => Logger.Fatal(exception);
    }
}
