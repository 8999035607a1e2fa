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

        void StartLocalHistory(int? sizeLocalHistory = default);

        void FinishLocalHistory();

        void AddOperation<D, M>(IRevertibleOperation<D, M> operation, IMemento memento);

        void Clear();
    }
}
