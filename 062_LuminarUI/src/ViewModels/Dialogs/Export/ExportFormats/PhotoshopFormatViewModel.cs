/*
 * Writes sharpening and colour space on Apply and reports no resolution support; Restore is
 * inherited from the base.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class PhotoshopFormatViewModel : StandardImageFormatBase
{
    public override bool SupportsResolution => false;

    public override void Apply(ExportParameters p)
    {
        p.SharpenType = SelectedSharpenType;
        p.ColorSpace = SelectedColorSpace;
    }
}
