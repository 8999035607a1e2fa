/*
 * Adds transparency and colour-depth choices to the base sharpening and colour-space settings; the
 * depth options are built in the constructor.
 */
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public class PngFormatViewModel : StandardImageFormatBase
{
    public ObservableCollection<KeyValuePair<ColorDepths, string>> ColorDepths { get; }

    private bool _saveTransparency;
    private ColorDepths _selectedColorDepth;

    public ColorDepths SelectedColorDepth
    {
        get => _selectedColorDepth;
        set => SetProperty(ref _selectedColorDepth, value);
    }

    public bool SaveTransparency
    {
        get => _saveTransparency;
        set => SetProperty(ref _saveTransparency, value);
    }

    public PngFormatViewModel()
    {
        ColorDepths = DataModelsToObservables.GetColorDepths();
    }

    /// <summary>
    /// Sets all four fields itself instead of calling the base, so sharpening and colour space are
    /// written here with the same values the base would write.
    /// </summary>
    public override void Apply(ExportParameters p)
    {
        p.IsSaveTransparency = SaveTransparency;
        p.SharpenType = SelectedSharpenType;
        p.ColorDepth = SelectedColorDepth;
        p.ColorSpace = SelectedColorSpace;
    }

    /// <summary>
    /// Null parameters leave the current choices as they are; otherwise the base restores
    /// sharpening and colour space, then transparency and depth are read.
    /// </summary>
    public override void Restore(ExportParameters parameters)
    {
        if (parameters == null)
            return;

        base.Restore(parameters);

        SaveTransparency = parameters.IsSaveTransparency;
        SelectedColorDepth = parameters.ColorDepth;
    }
}
