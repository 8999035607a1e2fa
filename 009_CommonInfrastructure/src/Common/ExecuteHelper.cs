using System;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common
{
    /// <summary>
    /// Runs a call whose failure must not stop its caller: the error is logged and the default
    /// value returned.
    /// </summary>
    public static class ExecuteHelper
    {
        public static T ExecuteSafe<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                Log.Error(e);
                return default;
            }
        }
    }
}
