using System;
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Tells when a long adjustment starts and ends, one for the program.
    /// </summary>
    public class AdjustmentStatesReporter : IAdjustmentStatesReporter
    {
        public event Action<string> ProcessingStarted;

        public event Action ProcessingFinished;
    }
}
