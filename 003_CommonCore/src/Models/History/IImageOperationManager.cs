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
        void AddActionToTransaction(Func<Task> redo, Func<Task> undo);

        /// <summary>
        /// Whether the edit being changed was created within the step being recorded.
        /// </summary>
        bool IsEditCreated { get; }

        /// <summary>
        /// Runs the action and records it as a step that undo reverts.
        /// </summary>
        void RecordAction(Func<Task> redo, Func<Task> undo);

        /// <summary>
        /// Records a step whose action has already run; uuid names the preset the step applied.
        /// </summary>
        void RecordActionWithoutExecute(Func<Task> redo, Func<Task> undo, string uuid = null);

        /// <summary>
        /// Starts a step to which later actions are added, until the next step is recorded.
        /// </summary>
        void StartTransaction(Func<Task> redo, Func<Task> undo);

        /// <summary>
        /// Raised when a step is recorded, with what the step was recorded for (an image's guid, or other data).
        /// </summary>
        event Action<object> StepRecorded;

        /// <summary>
        /// Raised when the image moves to another history step.
        /// </summary>
        event Action ImageHistoryStepChanged;

        void Clear();

        /// <summary>
        /// Drops the steps undone, as a new step does.
        /// </summary>
        void DropUndoneSteps();

        bool CanUndo();

        bool CanRedo();

        /// <summary>
        /// Reverts the last step, its actions in reverse order.
        /// </summary>
        Task Undo();

        /// <summary>
        /// Does again the last step undone.
        /// </summary>
        Task Redo();
    }
}
