using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Tells when a long adjustment starts (with the message to show) and when it ends; the bottom
    /// panel's progress shows it.
    /// </summary>
    public interface IAdjustmentStatesReporter
    {
        event Action<string> ProcessingStarted;

        event Action ProcessingFinished;
    }
}
