using System;
using Common.Infrastructure.Logics.Loggers;
using Sentry;

namespace Common.Infrastructure.Common.CrashLogging
{
    /// <summary>
    /// Reports exceptions that the program caught and went on from: written to the log, and sent
    /// to the crash service when the program has started its client.
    /// </summary>
    public static class SentryLogger
    {
        public static void CaptureException(Exception exception, CrashType crashType = CrashType.Unknown)
        {
            Log.Error(crashType.ToString(), exception);
            SentrySdk.CaptureException(exception, scope => scope.SetTag(nameof(CrashType), crashType.ToString()));
        }

        /// <summary>
        /// The same, with its kind as a tag and the caller's own settings of the report (its level,
        /// more tags).
        /// </summary>
        public static void CaptureException(Exception exception, ErrorType errorType, Action<Scope> configureScope)
        {
            Log.Error(errorType.ToString(), exception);
            SentrySdk.CaptureException(exception, scope =>
            {
                scope.SetTag(nameof(ErrorType), errorType.ToString());
                configureScope?.Invoke(scope);
            });
        }

        /// <summary>
        /// Marks the reports sent from now on as coming from a program whose engine library was
        /// changed.
        /// </summary>
        public static void SetLibUpdated()
        {
            SentrySdk.ConfigureScope(scope => scope.SetTag("LibUpdated", bool.TrueString));
        }
    }
}
