using System;

namespace Common.Infrastructure.Interfaces.Loggers
{
    /// <summary>
    /// Logs how long named phases of work take: each start is closed by an end or a cancel of the
    /// same name.
    /// </summary>
    public interface IPerformanceLogger
    {
        void WriteLogStart(string name, bool isUserAction = false);

        void WriteLogEnd(string name);

        void WriteLogCancel(string name);

        void WriteRenderHighLogStart(string name, bool isUserAction = false);

        void WriteRenderHighLogEnd();

        void WriteRenderLowLogStart(string name, bool isUserAction = false);

        void WriteRenderLowLogEnd();

        void WriteEffectLog(string effectName, string resourceName);

        /// <summary>
        /// Starts a phase that ends when the returned object is disposed.
        /// </summary>
        IDisposable WithMessage(string name);
    }
}
