using System;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common.Errors
{
    /// <summary>
    /// The handlers that commands and tasks left running hand their failures to.
    /// </summary>
    public static class ErrorHandlersFactory
    {
        /// <summary>
        /// Writes the failure to the program's log.
        /// </summary>
        public static Action<Exception> GetLogErrorHandler()
        {
            return Log.Error;
        }
    }
}
