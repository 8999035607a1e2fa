/*
 * Carries only the colour space: Apply and Restore skip the base sharpening field, Restore ignores
 * null, and resolution is reported as unsupported.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class PdfFormatViewModel : StandardImageFormatBase
{
    public override bool SupportsResolution => false;

    public override void Apply(ExportParameters p)
    {
        p.ColorSpace = SelectedColorSpace;
    }

    public override void Restore(ExportParameters parameters)
    {
        if (parameters == null)
            return;

        SelectedColorSpace = parameters.ColorSpace;
    }
}
