/*
 * Adds transparency, colour depth and compression choices to the base sharpening and colour-space
 * settings; the depth and compression option lists are built in the constructor.
 */
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;
public class TiffFormatViewModel : StandardImageFormatBase
{
    public ObservableCollection<KeyValuePair<ColorDepths, string>> ColorDepths { get; }
    public ObservableCollection<KeyValuePair<CompressionTypes, string>> CompressionTypes { get; }

    private bool _saveTransparency;
    private ColorDepths _selectedColorDepth;
    private CompressionTypes _selectedCompressionType;

    public ColorDepths SelectedColorDepth
    {
        get => _selectedColorDepth;
        set => SetProperty(ref _selectedColorDepth, value);
    }

    public CompressionTypes SelectedCompressionType
    {
        get => _selectedCompressionType;
        set => SetProperty(ref _selectedCompressionType, value);
    }

    public bool SaveTransparency
    {
        get => _saveTransparency;
        set => SetProperty(ref _saveTransparency, value);
    }

    public TiffFormatViewModel()
    {
        ColorDepths = DataModelsToObservables.GetColorDepths();
        CompressionTypes = DataModelsToObservables.GetCompressionTypes();
    }

    /// <summary>
    /// Writes all five fields directly rather than through the base Apply; sharpening and colour
    /// space get the same values the base would write.
    /// </summary>
    public override void Apply(ExportParameters p)
    {
        p.IsSaveTransparency = SaveTransparency;
        p.ColorDepth = SelectedColorDepth;
        p.SharpenType = SelectedSharpenType;
        p.ColorSpace = SelectedColorSpace;
        p.CompressionType = SelectedCompressionType;
    }

    /// <summary>
    /// Returns on null without changing anything. Otherwise the base restores sharpening and colour
    /// space, then transparency, depth and compression are read in that order.
    /// </summary>
    public override void Restore(ExportParameters parameters)
    {
        if (parameters == null)
            return;

        base.Restore(parameters);

        SaveTransparency = parameters.IsSaveTransparency;
        SelectedColorDepth = parameters.ColorDepth;
        SelectedCompressionType = parameters.CompressionType;
    }
}
