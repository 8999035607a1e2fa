using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

/// <summary>
/// Checks a stored edit state or a preset file against the locked tool list: it holds a locked
/// tool when its file names one. A file that is not there holds none. The files do not mark which
/// edits were already locked, so skipAlreadyLockedEdits leaves the check as it is.
/// </summary>
public class LockedPaidToolsHandler : ILockedPaidToolsHandler
{
    public bool StateContainsLockedPaidTools(StateSettings stateSettings, IEnumerable<string> lockedTools, bool skipAlreadyLockedEdits)
    {
        if (string.IsNullOrEmpty(stateSettings?.StateFile))
        {
            return false;
        }

        return FileNamesAny(Path.Combine(stateSettings.Directory ?? string.Empty, stateSettings.StateFile), lockedTools);
    }

    public bool PresetContainsLockedPaidTools(PresetSettings presetSettings, IEnumerable<string> lockedTools)
    {
        if (string.IsNullOrEmpty(presetSettings?.Path))
        {
            return false;
        }

        var path = File.Exists(presetSettings.Path) ? presetSettings.Path : Path.Combine(presetSettings.DirectoryName ?? string.Empty, presetSettings.Path);
        return FileNamesAny(path, lockedTools);
    }

    private static bool FileNamesAny(string path, IEnumerable<string> tools)
    {
        if (tools == null || !File.Exists(path))
        {
            return false;
        }

        var text = File.ReadAllText(path);
        return tools.Any(tool => !string.IsNullOrEmpty(tool) && text.Contains(tool, StringComparison.Ordinal));
    }
}
