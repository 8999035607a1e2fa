using System;

namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Holds the generator of the current image's histograms and tells when it is replaced.
    /// </summary>
    public interface IHistogramManager
    {
        IHistogramGenerator HistogramGenerator { get; }

        event Action<IHistogramGenerator> HistogramGeneratorChanged;
    }
}
