/*
 * Renames a preset given its settings and reports the outcome as a bool.
 */
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IPresetsHandler
{
    bool RenamePreset(PresetSettings presetSettings, string name);
}
