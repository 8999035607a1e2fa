/*
 * Renders preset previews, either for a batch of templates or for one preset on one image. Each
 * call invokes its callback when a preview is generated and honours the cancellation token.
 */
using Common.ImageProcessing.Primitives;
using Common.PresetsList.Models.Interfaces;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Interfaces;

public interface IPresetPreviewComposerCreator
    {
        void GeneratePreviews(IReadOnlyCollection<INewTemplateModel> templateModels, Action previewGenerated, CancellationToken token);

        Task GeneratePreviewAsync(string imageGuid, INewPresetItemModel presetModel, PresetSettings presetSettings, Action? previewGenerated, CancellationToken token);

        bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId);
    }
