/*
 * Export format with no options: Apply and Restore leave parameters untouched, and post-processing
 * is reported as unsupported.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class DngFormatViewModel : ExportFormatBase
{
    public override bool SupportsPostProcessing => false;

    public override void Apply(ExportParameters p)
    {
    }

    public override void Restore(ExportParameters parameters)
    {
    }
}
