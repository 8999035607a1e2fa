using System;
using System.Collections.Generic;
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

        event Action EditCreated;

        string GetEditId();

        void SetCurrentEdit();

        bool CreateEditIfNeed(ToolDescription toolDescription);

        bool TrySetRawEdit(FilterType filterType);

        Dictionary<string, List<IParameter>> GetModeCurrentEdit(ToolDescription toolDescription);

        void SetEffectParameter(ToolDescription toolDescription, string effectName, string paramName, float value, float oldValue, bool isPreview);

        void CleanCurrentEdit(bool isNeedClean = true);

        void RemoveCurrentEdit();

        void EnableCurrentEdit();

        void DisableCurrentEdit();

        void FinishCurrentEdit();

        void DumpState();
    }
}
