using Common.ImageProcessing.Primitives;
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
        /// Adds a history step for a found object that the given tool added to the mask.
        /// </summary>
        void AddMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject);

        /// <summary>
        /// Adds a history step for a found object that the given tool took out of the mask.
        /// </summary>
        void AddRemoveMaskingObjectOperation(MaskingType maskingType, AIMaskingObject maskingObject);

        /// <summary>
        /// Whether a gradient drawn into the mask kept waits for its step: set by the gradient's mode
        /// as it keeps one, unset as it takes it back.
        /// </summary>
        bool HasPendingOperation { get; set; }

        /// <summary>
        /// Adds the waiting gradient's step, if any, for the mask it was drawn into: as its mode is
        /// left, and first on an undo or redo.
        /// </summary>
        void AddPendingOperation();

        /// <summary>
        /// Keeps the mask drawn into as it is now, which the next step's undo returns to: the current
        /// edit, or in the Layers tool the current layer's own mask.
        /// </summary>
        void KeepCurrentMask();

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

        /// <summary>
        /// Raised when the mask's history has moved to another step; a masking step tells the found
        /// objects each tool has in the mask.
        /// </summary>
        event System.Action<LocalHistoryStepEventArgs> LocalHistoryStepChanged;
    }
}
