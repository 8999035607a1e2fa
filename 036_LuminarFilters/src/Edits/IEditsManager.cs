using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;

namespace Luminar.Filters.Edits
{
    /// <summary>
    /// The edits of the current image layer that a tools panel works on: it creates, finishes and
    /// clears a tool's edit, and sends a tool's values to the image (a preview, or a stored value
    /// with its history step).
    /// </summary>
    public interface IEditsManager : IAnalyticsSender
    {
        bool IsRawMode { get; }

        /// <summary>
        /// Whether the edit worked on is a raw develop edit.
        /// </summary>
        bool IsFilterRaw { get; }

        event Action EditCreated;

        string GetEditId();

        void SetCurrentEdit();

        bool CreateEditIfNeed(ToolDescription toolDescription);

        /// <summary>
        /// Prepares the layer's current edit for the tool while it is open, and drops that when it
        /// closes.
        /// </summary>
        void PreProcessTool(ToolDescription toolDescription);

        void CancelProcessTool(ToolDescription toolDescription);

        /// <summary>
        /// Erases, on the current layer, what the mask covers, the wires or the dust;
        /// RestoreMasked brings the masked part back.
        /// </summary>
        void Erase();

        void EraseWires();

        void EraseDust();

        void RestoreMasked();

        bool TrySetRawEdit(FilterType filterType);

        Dictionary<string, List<IParameter>> GetModeCurrentEdit(ToolDescription toolDescription);

        void SetEffectParameter(ToolDescription toolDescription, string effectName, string paramName, float value, float oldValue, bool isPreview);

        void SetEffectParameter(string effectName, string paramName, float value, float oldValue, bool isPreview);

        /// <summary>
        /// Each value is (effect name, parameter name, value).
        /// </summary>
        void SetEffectParameters(ToolDescription toolDescription, List<Tuple<string, string, float>> parameters, List<Tuple<string, string, float>> oldParameters, bool isPreview);

        void SetEffectOptionalDataParameter(ToolDescription toolDescription, string effectName, string paramName, object optionalData, object oldOptionalData, bool isPreview);

        void ResetCurrentEdit(ToolDescription toolDescription, bool isNeedClean);

        bool GetCurrentEditHasMask();

        /// <summary>
        /// Records a change made outside the edit's values as one undoable step.
        /// </summary>
        void RecordEditAction(Func<Task> undo, Func<Task> redo);

        void CleanCurrentEdit(bool isNeedClean = true);

        void RemoveCurrentEdit();

        void EnableCurrentEdit();

        void DisableCurrentEdit();

        void FinishCurrentEdit();

        void DumpState();
    }
}
