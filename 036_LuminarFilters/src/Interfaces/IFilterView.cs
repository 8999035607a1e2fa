using Luminar.DAM.Infrastructure.ViewModels.Instruments;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// The view of one filter (instrument) in the right panel.
    /// </summary>
    public interface IFilterView
    {
        IInstrument Data { get; }

        /// <summary>
        /// Replaces the live content by a still picture of it.
        /// </summary>
        void Freeze();
    }
}
