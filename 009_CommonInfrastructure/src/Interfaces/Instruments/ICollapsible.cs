using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces.Instruments
{
    /// <summary>
    /// A tool panel that can be collapsed and expanded.
    /// </summary>
    public interface ICollapsible
    {
        Task CollapseAsync();

        Task ExpandAsync();

        /// <summary>
        /// Collapses at once, without animation or waiting.
        /// </summary>
        void FastCollapse();
    }
}
