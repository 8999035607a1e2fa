using System;
using System.Threading.Tasks;

namespace Common.Core.Models.History
{
    /// <summary>
    /// The undoable operations on the edited image.
    /// </summary>
    public interface IImageOperationManager
    {
        /// <summary>
        /// Adds an action to the step being recorded, so that one undo reverts it with the rest of
        /// the step.
        /// </summary>
        void AddActionToTransaction(Func<Task> undo, Func<Task> redo);
    }
}
