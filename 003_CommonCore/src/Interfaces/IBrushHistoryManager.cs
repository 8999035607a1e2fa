using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// The document history of mask drawing.
    /// </summary>
    public interface IBrushHistoryManager
    {
        /// <summary>
        /// Adds a history step for the mask as the given tool left it.
        /// </summary>
        void AddOperation(MaskingType maskingType);

        /// <summary>
        /// Starts the local history of a painting tool: its strokes are undone one by one while it
        /// is open.
        /// </summary>
        void StartLocalHistory();

        /// <summary>
        /// Ends the painting tool's local history.
        /// </summary>
        void FinishLocalHistory();

        /// <summary>
        /// Raised when an undo or redo has moved the image to another history step.
        /// </summary>
        event System.Action ImageHistoryStepChanged;
    }
}
