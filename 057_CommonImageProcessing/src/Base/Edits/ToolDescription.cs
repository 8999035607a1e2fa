/*
 * Read-only value pairing a tool name with its effect ids; the collection reference is kept
 * exactly as passed.
 */
using System.Collections.Generic;

namespace Common.ImageProcessing.Base.Edits;

public readonly struct ToolDescription
{
    public IReadOnlyCollection<string> EffectIds { get; }

    public string ToolName { get; }

    public ToolDescription(IReadOnlyCollection<string> effectIds, string toolName)
    {
        EffectIds = effectIds;
        ToolName = toolName;
    }
}
