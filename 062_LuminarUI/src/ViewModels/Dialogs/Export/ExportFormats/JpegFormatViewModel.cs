/*
 * Adds a quality value, starting at 90, to the base sharpening and colour-space settings. Apply
 * and Restore call the base first, and Restore ignores null parameters.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class JpegFormatViewModel : StandardImageFormatBase
{
    private double _quality = 90.0;

    public double Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    public override void Apply(ExportParameters p)
    {
        base.Apply(p);
        p.Quality = Quality;
    }

    public override void Restore(ExportParameters parameters)
    {
        if (parameters == null)
            return;

        base.Restore(parameters);

        Quality = parameters.Quality;
    }
}
