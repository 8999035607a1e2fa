/*
 * Adds a quality value, starting at 90, and a transparency flag to the base sharpening and
 * colour-space choices. Apply writes the base fields and then these two. Restore returns early on
 * null, then reads all of them back in the same order.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class Jpeg2000FormatViewModel : StandardImageFormatBase
{
    private double _quality = 90.0;
    private bool _saveTransparency;

    public double Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    public bool SaveTransparency
    {
        get => _saveTransparency;
        set => SetProperty(ref _saveTransparency, value);
    }

    public override void Apply(ExportParameters p)
    {
        base.Apply(p);
        p.IsSaveTransparency = SaveTransparency;
        p.Quality = Quality;
    }

    public override void Restore(ExportParameters parameters)
    {
        if (parameters == null)
            return;

        base.Restore(parameters);

        SaveTransparency = parameters.IsSaveTransparency;
        Quality = parameters.Quality;
    }
}
