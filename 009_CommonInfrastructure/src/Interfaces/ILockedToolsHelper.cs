using System.Collections.Generic;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Tells whether an image's edits use paid tools that this licence does not unlock.
    /// </summary>
    public interface ILockedToolsHelper
    {
        bool CurrentStateHasLockedTools(bool skipAlreadyLockedEdits = false);

        ToolType GetStateLockedToolsType(StateSettings state, bool skipAlreadyLockedEdits = false);

        bool HasLockedTool(ToolType toolType);

        IReadOnlyList<string> GetLockedTools();

        IReadOnlyList<string> GetNotSupportedTools();
    }
}
