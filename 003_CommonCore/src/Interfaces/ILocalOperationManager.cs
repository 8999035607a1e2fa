using System;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// The history kept inside a tool while it works on the image (generative erase and expand),
    /// apart from the image's own history.
    /// </summary>
    public interface ILocalOperationManager
    {
        event Action StepRecorded;

        event Action UndoRedoExecuted;

        bool IsBusy { get; set; }

        /// <summary>
        /// True while the history is started and has a step to undo.
        /// </summary>
        bool CanUndo { get; }

        bool CanRedo { get; }

        void StartLocalHistory(int? sizeLocalHistory = default);

        void FinishLocalHistory();

        void AddOperation<D, M>(IRevertibleOperation<D, M> operation, IMemento memento);

        void Clear();

        /// <summary>
        /// Sets the last step's state on its target, keeping the state it replaced for the redo;
        /// refused while busy.
        /// </summary>
        void Undo();

        void Redo();
    }
}
