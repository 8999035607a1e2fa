/*
 * Renders a preset preview of a file at a given size, crop and color profile, or may return null.
 */
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IPresetPreviewComposer
{
    ICommonImageInfo? CreatePresetPreview(
        string filePath,
        PresetSettings presetSettings,
        IntSize size,
        ICropAdjustment cropAdjustment,
        string colorProfile);

    void CleanPreviewComposer();
}
