using Common.Infrastructure.ImageProcessing;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The generative erase tool's own undo/redo history.
    /// </summary>
    public interface IGenEraseHistoryManager
    {
        IGenEraseProcessor GenEraseProcessor { get; }

        /// <summary>
        /// Makes the given history entry current.
        /// </summary>
        void StateChanged(object stateId);
    }
}
