/*
 * Factory for the processing objects. Full and export-only composers take the same arguments, and
 * panoramas come from files, from a video, or from HDR brackets. Previews, preset-preview
 * composers and the generative erase, expand and restoration processors are built here too.
 * Callers must check for null on HDR panoramas, previews and every generative processor. Erase and
 * expand each have two overloads: one from an image path with state settings and a preset path,
 * and one from an existing IBaseImageComposer.
 */
using System.Collections.Generic;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Factories;

public interface IComposerFactory
{
    IComposer CreateComposer(
        string filePath,
        string templatesFolder,
        StateSettings stateSettings,
        string colorProfile,
        IEnumerable<string> lockedTools,
        bool skipDump,
        string imageGuid);

    IComposer CreateComposerOnlyForExport(
        string filePath,
        string templatesFolder,
        StateSettings stateSettings,
        string colorProfile,
        IEnumerable<string> lockedTools,
        bool skipDump,
        string imageGuid);

    IPanorama CreatePanorama(
        IEnumerable<string> filePaths,
        PanoramaSettings settings,
        string colorProfile);

    IPanorama CreatePanoramaFromVideo(
        string videoPath,
        int startFrame,
        int stopFrame,
        IEnumerable<int> indices,
        IEnumerable<IntRect> rois);

    /// <summary>
    /// brackets is a sequence of nullable sequences, so any inner bracket may be null.
    /// </summary>
    IPanorama? CreateHDRPanorama(
        IEnumerable<IEnumerable<string>?> brackets,
        PanoramaSettings settings,
        ExtensionHDRSettings hdrSettings);

    ICommonImageInfo? CreatePreview(string filePath, StateSettings stateSettings, IntSize size, string colorProfileFile);

    IPresetPreviewComposer CreatePresetPreviewComposer();

    void CleanPreviewComposer(IPresetPreviewComposer composer);

    IGenEraseWrapper? CreateGenEraseProcessor(string imagePath, StateSettings? stateSetting, string colorProfile, string presetPath);

    IGenEraseWrapper? CreateGenEraseProcessor(IBaseImageComposer composer, string colorProfile);

    IGenExpandWrapper? CreateGenExpandProcessor(string imagePath, StateSettings stateSetting, string colorProfile, string presetPath);

    IGenExpandWrapper? CreateGenExpandProcessor(IBaseImageComposer composer, string colorProfile);

    public IGenRestorationWrapper? CreateGenRestorationProcessor(string imagePath, StateSettings? stateSetting, string presetPath);
}
