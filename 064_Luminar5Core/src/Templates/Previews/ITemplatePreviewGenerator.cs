/*
 * Starts preview generation for the current document asynchronously, and stops it.
 */
namespace Luminar5.Core.Templates.Previews;

public interface ITemplatePreviewGenerator
{
    Task StartGeneratePreviewsForDocumentAsync();

    void StopGeneratePreview();
}
