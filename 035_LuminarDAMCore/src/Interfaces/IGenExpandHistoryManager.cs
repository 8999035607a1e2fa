using Common.Infrastructure.ImageProcessing;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The generative expand tool's own undo/redo history.
    /// </summary>
    public interface IGenExpandHistoryManager
    {
        IGenExpandProcessor GenExpandProcessor { get; }

        /// <summary>
        /// Makes the given history entry current.
        /// </summary>
        void StateChanged(object state);
    }
}
