using System;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Instruments;

namespace Common.Core.Interfaces.Instruments
{
    /// <summary>
    /// Keeps at most one tool expanded: the one expanded last is collapsed before another takes its
    /// place.
    /// </summary>
    public interface IInstrumentCollapser : ICurrentInstrumentStorage
    {
        event Action CollapseStarted;

        bool IsBusy { get; }

        Task CollapseLastExpandedAsync(ICollapsible currentExpanded = null);

        void FastCollapseLastExpanded();

        void ResetCurrent();

        void StartCollapse();
    }
}
