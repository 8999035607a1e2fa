using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates;

/// <summary>
/// Generates and caches template previews.
/// </summary>
public interface ITemplateImageCreator
	{
        event Action CachedCleared;

        event Action PreviewGenerated;

		void GenerateTemplatesPreview(IReadOnlyCollection<INewTemplateModel> templateModels);

        void GenerateTemplatePreview(INewTemplateModel templateModel);

        /// <summary>
        /// Does nothing when no generation is running.
        /// </summary>
        void CancelPreviewGenerationIfNeed();

        void ClearCache();

        /// <summary>
        /// A picture of the open image as it is edited now, for a template made from it or an
        /// edited template's card; its image is null when nothing has been rendered yet.
        /// </summary>
        Task<LazyImageControl> GetTemplateImageFromCurrentDocumentAsync();
    }
